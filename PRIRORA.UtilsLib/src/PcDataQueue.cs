/*
 * Hands each enqueued item to the action on a dedicated background thread, which is registered
 * with ThreadManager and QueueManager before it starts. The collection is private and never marked
 * complete, so the thread keeps waiting for items unless an exception is rethrown out of the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// Producer/consumer queue: Enqueue from any thread; the items are handed to the action one at
	/// a time, in order, on the queue's own background thread. Registers with QueueManager.
	/// </summary>
	public class PcDataQueue<T> : IMonitoredQueue
	{
		public PcDataQueue(string name, SeverityTraceSource trace, Action<T> action, ThreadPriority priority)
		{
			ThreadName = name;
			m_trace = trace;
			m_action = action;

			var thread = new Thread(Run)
			{
				Name = name,
				IsBackground = true,
				Priority = priority
			};
			ThreadManager.Add(thread);
			QueueManager.Register(this);
			// Started last, once the name, trace and action are set and the queue is registered,
			// so Run always finds them.
			thread.Start();
		}

		public string ThreadName { get; }

		public int CurrentDepth => m_items.Count;

		public int DeepestDepth => m_deepestDepth;

		/// <summary>
		/// The collection is created without a bound, so Enqueue never blocks.
		/// </summary>
		public int? MaxDepth => null;

		public bool Running { get; private set; }

		public void Enqueue(T item)
		{
			m_items.Add(item);

			// Read after Add, so the consumer may already have taken items; DeepestDepth is the
			// largest count seen at these moments.
			int depth = m_items.Count;
			if (depth > m_deepestDepth)
			{
				m_deepestDepth = depth;
			}
		}

		private void Run()
		{
			ThreadManager.Add(ThreadName);
			Running = true;
			try
			{
				foreach (var item in m_items.GetConsumingEnumerable())
				{
					try
					{
						m_action(item);
					}
					catch (Exception ex)
					{
						m_trace.TraceEvent(TraceEventType.Error, 0, "{0}: action failed with {1}", ThreadName, ex);
						// With the switch on, the exception leaves Run and ends the process as an
						// unhandled thread exception; otherwise the item is dropped and the next
						// one is taken.
						if (ProcessUtil.UnhandledExceptionsTerminateProcess)
						{
							throw;
						}
					}
				}
			}
			finally
			{
				// The loop only ends by a rethrown exception, so this marks the thread as stopped.
				Running = false;
			}
		}

		private readonly BlockingCollection<T> m_items = new BlockingCollection<T>();
		private readonly SeverityTraceSource m_trace;
		private readonly Action<T> m_action;
		private volatile int m_deepestDepth;
	}
}
