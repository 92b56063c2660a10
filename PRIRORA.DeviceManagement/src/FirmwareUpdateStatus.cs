/*
 * Immutable value type that holds a firmware update's message, percentage progress, in-progress
 * flag and failure flag, all set once by the constructor.
 */
namespace PRIRORA.DeviceManagement
{
	internal struct FirmwareUpdateStatus
	{
		public FirmwareUpdateStatus(string message, int percentageProgress, bool inProgress, bool hasFailed)
		{
			InProgress = inProgress;
			HasFailed = hasFailed;
			Message = message;
			PercentageProgress = percentageProgress;
		}

		internal bool InProgress { get; }
		internal bool HasFailed { get; }
		internal string Message { get; }
		internal int PercentageProgress { get; }
	}
}
