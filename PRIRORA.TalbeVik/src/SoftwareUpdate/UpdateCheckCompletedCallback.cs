/*
 * Receives the result of an update check with its HTTP status.
 */
namespace PRIRORA.TalbeVik.SoftwareUpdate
{
	public delegate void UpdateCheckCompletedCallback(UpdateCheckCompletedData data);
}
