using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// Process-wide registry of threads keyed by ManagedThreadId. Debug names are kept for
	/// inspecting hangs.
	/// </summary>
	public static class ThreadManager
	{
		public static event EventHandler<ThreadInfo> ThreadRegistered;
		public static event EventHandler<ThreadInfo> ThreadUnregistered;

		/// <summary>
		/// Runs on s_timer every 10 s. Dead threads are collected under the lock, but the events
		/// are raised after it is released, so handlers can call back into ThreadManager without
		/// blocking other threads.
		/// </summary>
		private static void RemoveStoppedThreads()
		{
			try
			{
				AddAndSetDebugName("RemoveStoppedThreads");
				var threadsToRemove = new List<ThreadInfo>();
				lock (s_threads)
				{
					foreach (var threadInfo in s_threads.Where(p => !p.Value.ManagedThread.IsAlive).ToList())
					{
						s_threads.Remove(threadInfo.Key);
						threadsToRemove.Add(threadInfo.Value);
					}
				}

				foreach (var t in threadsToRemove)
					OnThreadUnregistered(t);
			}
			catch (Exception)
			{
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}
			finally
			{
				ClearDebugName();
			}
		}

		/// <summary>
		/// Add a unmanaged thread to the list of watched threads
		/// </summary>
		/// <param name="thread"></param>
		public static void Add(Thread thread)
		{
			lock (s_threads)
			{
				var key = thread.ManagedThreadId;
				if (!s_threads.ContainsKey(key))
					s_threads.Add(key, new ThreadInfo {ManagedThread = thread, DebugName = "", RaisedRegistered = false});
			}
		}

		/// <summary>
		/// This is used to keep track of threads so that hangs can be caught and debugged by
		/// adding this call at the start of a thread. For psuedo-threads such as task threads
		/// per instruction, call this method followed by calling the SetDebugName method.
		/// </summary>
		/// <param name="debugName"></param>
		public static void Add(string debugName = null)
		{
			ThreadInfo threadInfo;

			lock (s_threads)
			{
				var key = Thread.CurrentThread.ManagedThreadId;
				if (!s_threads.TryGetValue(key, out threadInfo))
				{
					threadInfo = new ThreadInfo {ManagedThread = Thread.CurrentThread, DebugName = debugName, RaisedRegistered = false};
					s_threads.Add(key, threadInfo);
				}
				else
					threadInfo.DebugName = debugName;
			}

			// The event is raised outside the lock. RaisedRegistered stays false until at least
			// one observer exists, so the next Add on this thread retries the notification.
			if (!threadInfo.RaisedRegistered)
				threadInfo.RaisedRegistered = OnThreadRegistered(threadInfo);
		}

		public static void AddAndSetDebugName(string debugName)
		{
			Add(debugName);
		}

		/// <summary>
		/// This clears the debug name of the current thread. This also transfers it to
		/// the LastDebugName property.
		/// </summary>
		public static void ClearDebugName()
		{
			lock (s_threads)
			{
				var key = Thread.CurrentThread.ManagedThreadId;
				if (s_threads.TryGetValue(key, out var info))
				{
					info.LastDebugName = info.DebugName;
					info.DebugName     = null;
				}
			}
		}

		/// <summary>
		/// Returns a snapshot copy, so callers can enumerate it without holding the lock.
		/// </summary>
		public static List<ThreadInfo> GetThreads()
		{
			lock (s_threads)
				return s_threads.Values.ToList();
		}

		private static bool OnThreadRegistered(ThreadInfo threadInfo)
		{
			var isAnyRegisteredObservers = false;
			if (ThreadRegistered != null)
			{
				ThreadRegistered?.Invoke(null, threadInfo);
				isAnyRegisteredObservers = true;
			}
			return isAnyRegisteredObservers;
		}

		private static void OnThreadUnregistered(ThreadInfo threadInfo)
		{
			ThreadUnregistered?.Invoke(null, threadInfo);
		}

		public class ThreadInfo
		{
			public Thread  ManagedThread   { get; set; }
			public string  DebugName       { get; set; }
			public string  LastDebugName   { get; set; }
			public bool    RaisedRegistered{ get; set; }
		}

		private static readonly Dictionary<int, ThreadInfo>      s_threads = new Dictionary<int, ThreadInfo>();
		/// <summary>
		/// The timer starts when the class is first touched and fires every 10 s for the life of
		/// the process.
		/// </summary>
		private static readonly Timer s_timer = new Timer(_ => RemoveStoppedThreads(), null, 10000, 10000);
	}
}
