using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.Win32
{
	/// <summary>
	/// The user32.dll calls used here; Windows only.
	/// </summary>
	public static class User32
	{
		public enum SystemMetrics
		{
			/// <summary>
			/// Non-zero when the current session is shutting down.
			/// </summary>
			SM_SHUTTINGDOWN = 0x2000,
		}

		[DllImport("user32.dll")]
		public static extern int GetSystemMetrics(SystemMetrics index);
	}
}
