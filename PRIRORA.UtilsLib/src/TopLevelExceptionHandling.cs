/*
 * Runs actions and functions inside a top-level handler that names the thread in ThreadManager for
 * the duration of the call. Any exception is traced as an error and then either rethrown or
 * swallowed, depending on the process-wide setting. Wrap returns a delegate that applies the same
 * handling when it is later invoked.
 */
using System;
using System.Diagnostics;

namespace PRIRORA.UtilsLib
{
	public static class TopLevelExceptionHandling
	{
		public static Action Wrap(Action action, TraceSource trace, string threadName = null)
		{
			return () => Invoke(action, trace, threadName);
		}

		public static void Invoke(Action action, TraceSource trace, string threadName = null)
		{
			try
			{
				// Without a threadName, the thread's debug name is neither set nor cleared.
				if (threadName != null)
					ThreadManager.AddAndSetDebugName(threadName);

				action.Invoke();
			}
			catch (Exception ex)
			{
				// The trace label falls back to "Action" when no thread name was given.
				trace.TraceEvent(TraceEventType.Error, 0, "{0} failed with {1}", threadName ?? "Action", ex);
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}
			finally
			{
				if (threadName != null)
					ThreadManager.ClearDebugName();
			}
		}

		public static Func<T> Wrap<T>(Func<T> func, TraceSource trace, string threadName = null)
		{
			return () => Invoke<T>(func, trace, threadName);
		}

		public static T Invoke<T>(Func<T> func, TraceSource trace, string threadName = null)
		{
			var result = default(T);

			try
			{
				if (threadName != null)
					ThreadManager.AddAndSetDebugName(threadName);

				result = func.Invoke();
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "{0} failed with {1}", threadName ?? "Func<T>", ex);
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}
			finally
			{
				if (threadName != null)
					ThreadManager.ClearDebugName();
			}
			// A swallowed exception leaves the result at default(T).
			return result;
		}
	}
}
