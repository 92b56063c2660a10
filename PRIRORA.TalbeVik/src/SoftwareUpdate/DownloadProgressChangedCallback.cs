/*
 * Receives how far an update file download has got, in percent.
 */
namespace PRIRORA.TalbeVik.SoftwareUpdate
{
	public delegate void DownloadProgressChangedCallback(DownloadProgressChangedData data);
}
