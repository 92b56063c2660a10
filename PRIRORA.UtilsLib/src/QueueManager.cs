using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// Process-wide list of the queues that run on their own threads, for diagnostics.
	/// </summary>
	public static class QueueManager
	{
		public static void Register(IMonitoredQueue queue)
		{
			lock (s_queues)
			{
				s_queues.Add(queue);
			}
		}

		/// <summary>
		/// A snapshot, indexed in registration order.
		/// </summary>
		public static List<QueueInfo> GetQueues()
		{
			lock (s_queues)
			{
				return s_queues.Select((queue, index) => new QueueInfo(index, queue)).ToList();
			}
		}

		public class QueueInfo
		{
			public QueueInfo(int queueIndex, IMonitoredQueue queue)
			{
				QueueIndex = queueIndex;
				Queue = queue;
			}

			public int QueueIndex { get; }

			public IMonitoredQueue Queue { get; }
		}

		private static readonly List<IMonitoredQueue> s_queues = new List<IMonitoredQueue>();
	}
}
