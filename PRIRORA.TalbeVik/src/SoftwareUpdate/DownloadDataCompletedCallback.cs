/*
 * Receives the end of an update file download, bytes or error.
 */
namespace PRIRORA.TalbeVik.SoftwareUpdate
{
	public delegate void DownloadDataCompletedCallback(DownloadDataCompletedData data);
}
