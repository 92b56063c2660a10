/*
 * Base class for one-shot background work: RunTask runs TaskCallback on the thread pool, stores
 * its result in PendingResult and then raises Completing, while the pool thread carries the task
 * name in ThreadManager. Exceptions are written to the console and then either rethrown or turned
 * into a default result, depending on a process-wide setting. GetTask returns null until RunTask
 * has been called.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRORA.UtilsLib
{
	public abstract class TaskRunner<TResult> : DisposableObject
	{
		protected TaskRunner(string taskName)
		{
			m_taskName    = taskName;
			m_cancellation = new CancellationTokenSource();
		}

		protected CancellationTokenSource Cancellation => m_cancellation;

		public TResult PendingResult { get; private set; }

		public void RunTask()
		{
			// The token stops the task only if it is cancelled before the task starts, so
			// TaskCallback has to check Cancellation itself to stop early.
			m_task = Task.Run(() =>
			{
				try
				{
					ThreadManager.AddAndSetDebugName(m_taskName);
					PendingResult = TaskCallback();
					// Completing is raised on the pool thread, after PendingResult is set.
					OnCompleting();
					return PendingResult;
				}
				catch (Exception x)
				{
					Console.WriteLine($"TaskRunner '{m_taskName}' RunTask: Exception {x}");
					if (ProcessUtil.UnhandledExceptionsTerminateProcess)
						throw;
					return default;
				}
				finally
				{
					// The debug name is cleared on every path, including a rethrow.
					ThreadManager.ClearDebugName();
				}
			}, Cancellation.Token);
		}

		public Task<TResult> GetTask()
		{
			return m_task;
		}

		public void AbortTask()
		{
			Cancellation.Cancel();
		}

		public event EventHandler Completing;
		private void OnCompleting()
		{
			Completing?.Invoke(this, EventArgs.Empty);
		}

		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				if (!canDisposeManagedResources)
					return;
				// Repeated Dispose calls skip the cleanup but still reach the base call.
				if (m_isDisposed)
					return;
				Completing     = null;
				m_task         = null;
				m_cancellation.Dispose();
				m_cancellation = null;
				m_isDisposed   = true;
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}

		protected abstract TResult TaskCallback();

		private readonly string                m_taskName;
		private          Task<TResult>         m_task;
		private          CancellationTokenSource m_cancellation;
		private volatile bool                  m_isDisposed;
	}
}
