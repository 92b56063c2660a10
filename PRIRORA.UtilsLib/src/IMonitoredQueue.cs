namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// What QueueManager shows of a queue: its thread's name and its depths.
	/// </summary>
	public interface IMonitoredQueue
	{
		string ThreadName { get; }

		int CurrentDepth { get; }

		int DeepestDepth { get; }

		/// <summary>
		/// Null when the queue has no limit.
		/// </summary>
		int? MaxDepth { get; }

		bool Running { get; }
	}
}
