using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using PRIRORA.Utils.NativeInterop.Win32;

namespace PRIRORA.UtilsLib.Platform
{
	/// <summary>
	/// The LifetimeManagement reports system lifetime events, not application lifetime events
	/// </summary>
	public static class LifetimeManagement
	{
		/// <summary>
		/// The static constructor runs on first access to any member, so system events are only
		/// hooked once this class is touched; a subscription failure is logged and the events then
		/// never fire.
		/// </summary>
		static LifetimeManagement()
		{
			try
			{
				// We only want to get power status changed on Windows
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(OnPowerModeChanged);
					SystemEvents.SessionSwitch += new SessionSwitchEventHandler(OnSessionSwitch);
					SystemEvents.SessionEnding += new SessionEndingEventHandler(OnSessionEnding);
				}
			}
			catch (Exception)
			{
				Console.WriteLine("LifetimeManagement: Failed to subscribe to SystemEvents.");
			}
		}

		/// <summary>
		/// This event is triggered when the system is suspended.
		/// </summary>
		public static event EventHandler? OnSuspend;

		/// <summary>
		/// This event is triggered when the system resumes.
		/// </summary>
		public static event EventHandler? OnResume;

		/// <summary>
		/// This event is triggered when user locks the workstation
		/// </summary>
		public static event EventHandler? OnLock;

		/// <summary>
		/// This event is triggered when user un-locks the workstation
		/// </summary>
		public static event EventHandler? OnUnlock;

		private static void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
		{
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				switch (e.Mode)
				{
				case PowerModes.Resume:
					// Handlers receive a null sender because the events are static.
					OnResume?.Invoke(null, EventArgs.Empty);
					break;
				case PowerModes.Suspend:
					OnSuspend?.Invoke(null, EventArgs.Empty);
					break;
				}
			}
		}

		private static void OnSessionSwitch(object sender, SessionSwitchEventArgs e)
		{
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				switch (e.Reason)
				{
				case SessionSwitchReason.SessionLock:
					OnLock?.Invoke(null, EventArgs.Empty);
					break;
				case SessionSwitchReason.SessionUnlock:
					OnUnlock?.Invoke(null, EventArgs.Empty);
					break;
				}
			}
		}

		/// <summary>
		/// Set once and never cleared, so SessionIsEnding stays true for the rest of the process.
		/// </summary>
		private static bool s_sessionEnding = false;

		private static void OnSessionEnding(object sender, SessionEndingEventArgs e)
		{
			s_sessionEnding = true;

			//NOTE: On windows also unsubscribe as windows does not let us get processed in our callback before shutdown
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				// Unsubscribing makes later SessionEnding notifications skip this handler, so the
				// shutdown notice below is sent at most once from here.
				SystemEvents.SessionEnding -= OnSessionEnding;
			}

			UtilsLib.LifetimeManagement.InformShuttingDown(ShutdownSource.OnSessionEnding);
		}

		public static bool SessionIsEnding
		{
			get
			{
				bool osTell = false;

				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					// Any non-zero metric counts as shutting down, so this catches shutdowns that
					// began before the flag above was set.
					osTell = (User32.GetSystemMetrics(User32.SystemMetrics.SM_SHUTTINGDOWN) != 0);
				}

				return s_sessionEnding || osTell;
			}
		}
	}
}
