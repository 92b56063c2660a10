using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;
using PRIRORA.UtilsLib;

namespace PRIRORA.UtilsLib.Platform
{
	/// <summary>
	/// Provides easy access to process and OS details
	/// </summary>
	[Obfuscation(Exclude = true , ApplyToMembers = false , Feature = "renaming" )]
	public static class ProcessUtil
	{
		private static bool? s_runningOnWindowsEmbedded;

		public static bool IsRunningOnWindowsEmbedded
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					// The result is cached after the first read, so registry or file changes later
					// in the process are not seen.
					if (s_runningOnWindowsEmbedded == null)
					{
						try
						{
							var productName = ((string)(Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductName", null)));

							//NOTE: We just do simple check on name here. Not doing registry value check or various other things
							bool isEmbeddedInName = productName.Contains("Embedded");
							bool isEnterpriseLongTermServicing = productName.Contains("Windows 10 Enterprise LTSC");
							bool hasPriroRaVersionFile = false;

							// An LTSC name counts as embedded only when this marker file also
							// exists.
							if ((isEnterpriseLongTermServicing == true) && (File.Exists(@"C:\PRIRORA\Version.txt") == true))
							{
								hasPriroRaVersionFile = true;
							}

							bool isEmbedded = isEmbeddedInName || hasPriroRaVersionFile;

							// Any exception here, including a missing ProductName, caches false.
							s_runningOnWindowsEmbedded = (productName != null && isEmbedded);
						}
						catch (Exception e)
						{
							Console.WriteLine("ProcessUtil: Failed to get Windows product name from registry with {0}", e);
							s_runningOnWindowsEmbedded = false;
						}
					}

					return s_runningOnWindowsEmbedded.Value;
				}
				return false;
			}
		}

		public static bool IsRunningOnWindows8OrNewer
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					// Determine if the OS is Windows 8 or a newer OS
					var os = UtilsLib.ProcessUtil.OSVersion;
					// Only Win32NT with a major version of 8 or more counts.
					return os != null && os.Platform == PlatformID.Win32NT && os.Version.Major >= 8;
				}
				return false;
			}
		}

		[SuppressMessage( "Microsoft.Maintainability" , "CA1502:AvoidExcessiveComplexity")]
		public static DateTime GetLinkerTimestamp(string fileName)
		{
			const int PeHeaderOffset = 60;
			const int LinkerTimestampOffset = 8;

			var b = new byte[2048];
			var dt = new DateTime(1970, 1, 1, 0, 0, 0);

			using (var s = new FileStream(fileName, FileMode.Open , FileAccess.Read))
			{
				s.Read(b, 0, 2048);
				// Offset 60 holds the 32-bit position of the PE header; that position plus 8 must
				// fall inside the first 2048 bytes read, or the conversion below throws.
				var i = BitConverter.ToInt32(b, PeHeaderOffset);
				var secondsSince1970 = BitConverter.ToInt32(b, i + LinkerTimestampOffset);

				dt = dt.AddSeconds(secondsSince1970);
				// Only whole hours of the local offset are added, so a zone such as +05:30 shifts
				// by 5 hours and the minutes are dropped.
				dt = dt.AddHours(TimeZoneInfo.Local.GetUtcOffset(dt).Hours);
			}

			return dt;
		}

		/// <returns> Whether the application is running in the Blend designer or the VS designer. </returns>
		public static bool IsInDesignMode
		{
			get
			{
				// Always false, so callers never see design mode.
				return false;
			}
		}

		/// <summary>
		/// Return whether the current user is an administrator. In Vista, this better
		/// return false until the user elevates their privileges.
		/// </summary>
		/// <returns>True if the current user is an administrator.</returns>
		public static bool IsAdministrator()
		{
			try
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					var wp = new WindowsPrincipal(WindowsIdentity.GetCurrent());
					// Without elevation the administrator role check returns false even for
					// members of the group.
					return wp.IsInRole(WindowsBuiltInRole.Administrator);
				}
				return false;
			}
			catch (Exception e)
			{
				Console.WriteLine($"ProcessUtil: IsAdministrator: Failed checking for admin with {e}");
				return false;
			}
		}
	}
}
