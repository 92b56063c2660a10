/*
 * Base class for one-shot update downloads over a WebClient guarded by an inactivity watchdog. A
 * subclass starts a request with DownloadStringAsync or DownloadDataAsync and overrides the Impl
 * hooks. Starting and each progress event re-arm a 10-second one-shot timer; if it fires first,
 * the request is cancelled and DownloadTimedOutImpl runs. After completion or timeout the worker
 * hands itself to SoftwareUpdateDownloader.DisposeOf. Every entry point takes the same lock and
 * checks m_disposed, so events arriving after disposal are dropped.
 */
using System;
using System.Net;
using System.Threading;

using PRIRORA.UtilsLib;


namespace PRIRORA.TalbeVik.SoftwareUpdate
{
	internal abstract class SoftwareUpdateWorker : IDisposable
	{
		private SoftwareUpdateDownloader SoftwareUpdateDownloader { get; }

		/// <summary>
		/// Serializes WebClient events, the timer callback, request starts and Dispose, which run
		/// on different threads.
		/// </summary>
		private readonly object m_downloadEventLock = new object();

		/// <summary>
		/// A limit on silence, not on total time: progress events restart it.
		/// </summary>
		private const int MaxDataWaitTimeMs = 10000;
		private Timer m_downloadWatchdogTimer;
		private WebClient m_webClient;
		private bool m_disposed;


		protected SoftwareUpdateWorker(SoftwareUpdateDownloader softwareUpdateDownloader)
		{
			SoftwareUpdateDownloader = softwareUpdateDownloader;
			// Created without a due time, so it stays idle until the first Change call arms it.
			m_downloadWatchdogTimer = new Timer(DownloadDataWatchdogTimerTimedOut);
			m_webClient = new WebClient();
			m_webClient.DownloadStringCompleted += DownloadStringCompleted;
			m_webClient.DownloadDataCompleted += DownloadDataCompleted;
			m_webClient.DownloadProgressChanged += DownloadProgressChanged;
		}


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the managed path does work; the m_disposed check makes a second Dispose a no-op,
		/// and nulling the fields relies on every other entry point checking m_disposed first.
		/// </summary>
		protected virtual void Dispose(bool canDisposeManagedObjects)
		{
			lock (m_downloadEventLock)
			{
				if (canDisposeManagedObjects && !m_disposed)
				{
					m_downloadWatchdogTimer.Dispose();
					m_downloadWatchdogTimer = null;
					m_webClient.Dispose();
					m_webClient = null;
					m_disposed = true;
				}
			}
		}


		protected void DownloadStringAsync(Uri uri)
		{
			lock (m_downloadEventLock)
			{
				if (!m_disposed)
				{
					m_downloadWatchdogTimer.Change(MaxDataWaitTimeMs, Timeout.Infinite);
					// The URI is passed through the downloader's ToUpdateHost before the request
					// is made.
					m_webClient.DownloadStringAsync(SoftwareUpdateDownloader.ToUpdateHost(uri));
				}
			}
		}


		protected void DownloadDataAsync(Uri uri)
		{
			lock (m_downloadEventLock)
			{
				if (!m_disposed)
				{
					m_downloadWatchdogTimer.Change(MaxDataWaitTimeMs, Timeout.Infinite);
					m_webClient.DownloadDataAsync(SoftwareUpdateDownloader.ToUpdateHost(uri));
				}
			}
		}

		protected virtual void DownloadStringCompletedImpl(DownloadStringCompletedEventArgs e)
		{
		}


		protected virtual void DownloadDataCompletedImpl(DownloadDataCompletedEventArgs e)
		{
		}


		protected virtual void DownloadProgressChangedImpl(DownloadProgressChangedEventArgs e)
		{
		}


		protected virtual void DownloadTimedOutImpl()
		{
		}


		private void DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
		{
			lock (m_downloadEventLock)
			{
				if (!m_disposed)
				{
					// Stops the watchdog before the hook runs, so a finished download cannot also
					// be reported as a timeout.
					m_downloadWatchdogTimer.Change(Timeout.Infinite, Timeout.Infinite);
					DownloadStringCompletedImpl(e);
					SoftwareUpdateDownloader.DisposeOf(this);
				}
			}
		}


		private void DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
		{
			lock (m_downloadEventLock)
			{
				if (!m_disposed)
				{
					m_downloadWatchdogTimer.Change(Timeout.Infinite, Timeout.Infinite);
					DownloadDataCompletedImpl(e);
					SoftwareUpdateDownloader.DisposeOf(this);
				}
			}
		}


		private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			lock (m_downloadEventLock)
			{
				if (!m_disposed)
				{
					m_downloadWatchdogTimer.Change(MaxDataWaitTimeMs, Timeout.Infinite);
					DownloadProgressChangedImpl(e);
				}
			}
		}


		/// <summary>
		/// Runs on a timer thread; exceptions are logged and rethrown only when
		/// ProcessUtil.UnhandledExceptionsTerminateProcess is set, otherwise swallowed, and the
		/// debug thread name is cleared either way.
		/// </summary>
		private void DownloadDataWatchdogTimerTimedOut(object state)
		{
			try
			{
				ThreadManager.AddAndSetDebugName(nameof(SoftwareUpdateWorker) + "." + nameof(DownloadDataWatchdogTimerTimedOut));

				lock (m_downloadEventLock)
				{
					if (!m_disposed)
					{
						// The request is cancelled before the timeout is reported, then the worker
						// is handed off for disposal.
						m_webClient.CancelAsync();
						DownloadTimedOutImpl();
						SoftwareUpdateDownloader.DisposeOf(this);
					}
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"{nameof(DownloadDataWatchdogTimerTimedOut)} failed with {e}");

				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
				{
					throw;
				}
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}


		private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(nameof(SoftwareUpdateWorker), System.Diagnostics.SourceLevels.Information);
	}
}
