using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// The application's lifetime: the application informs it of each stage, and it raises the
	/// matching event once. Shutting down happens in two stages, begin (OnAboutToBeginShuttingDown
	/// then OnBeginShutDown) and shut down (OnShutDown); informing shut down first begins it.
	/// </summary>
	public static class LifetimeManagement
	{
		public class InformShuttingDownEventArgs : EventArgs
		{
			public InformShuttingDownEventArgs(ShutdownSource shutDownSource)
			{
				ShutDownSource = shutDownSource;
			}

			public ShutdownSource ShutDownSource { get; }
		}

		public static event EventHandler OnEndInit;

		public static event EventHandler OnAboutToBeginShuttingDown;

		public static event EventHandler OnBeginShutDown;

		public static event EventHandler OnShutDown;

		public static bool ApplicationHasBegunShuttingDown => s_hasBegunShuttingDown;

		public static bool ApplicationIsShuttingDown => s_isShuttingDown;

		/// <summary>
		/// Set when shutting down begins, for threads that wait between their work.
		/// </summary>
		public static WaitHandle ApplicationHasBegunShuttingDownEvent => s_hasBegunShuttingDownEvent;

		/// <summary>
		/// Set once every OnShutDown handler has run.
		/// </summary>
		public static WaitHandle ApplicationHasShutDownEvent => s_hasShutDownEvent;

		public static void InformBeginInit()
		{
			s_trace.TraceEvent(TraceEventType.Information, 0, "Application initialisation begins");
		}

		public static void InformEndInit()
		{
			s_trace.TraceEvent(TraceEventType.Information, 0, "Application initialisation ends");
			OnEndInit?.Invoke(null, EventArgs.Empty);
		}

		public static void InformBeginShuttingDown(ShutdownSource shutdownSource)
		{
			lock (s_lock)
			{
				if (s_hasBegunShuttingDown)
				{
					return;
				}

				s_trace.TraceEvent(TraceEventType.Information, 0, "Application begins shutting down ({0})", shutdownSource);
				var args = new InformShuttingDownEventArgs(shutdownSource);
				OnAboutToBeginShuttingDown?.Invoke(null, args);
				s_hasBegunShuttingDown = true;
				s_hasBegunShuttingDownEvent.Set();
				OnBeginShutDown?.Invoke(null, args);
			}
		}

		public static void InformShuttingDown(ShutdownSource shutdownSource)
		{
			InformBeginShuttingDown(shutdownSource);
			lock (s_lock)
			{
				if (s_isShuttingDown)
				{
					return;
				}

				s_trace.TraceEvent(TraceEventType.Information, 0, "Application shuts down ({0})", shutdownSource);
				s_isShuttingDown = true;
				OnShutDown?.Invoke(null, new InformShuttingDownEventArgs(shutdownSource));
				s_hasShutDownEvent.Set();
			}
		}

		private static readonly object s_lock = new object();
		private static readonly ManualResetEvent s_hasBegunShuttingDownEvent = new ManualResetEvent(false);
		private static readonly ManualResetEvent s_hasShutDownEvent = new ManualResetEvent(false);
		private static volatile bool s_hasBegunShuttingDown;
		private static volatile bool s_isShuttingDown;
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LifetimeManagement", SourceLevels.Information);
	}
}
