using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// Facts about the running process and its executable.
	/// </summary>
	public static class ProcessUtil
	{
		/// <summary>
		/// When true, the handlers that catch unexpected exceptions rethrow them so the process
		/// ends; when false they are traced and swallowed.
		/// </summary>
		public static bool UnhandledExceptionsTerminateProcess { get; set; }

		private static Assembly MainAssembly => Assembly.GetEntryAssembly() ?? typeof(ProcessUtil).Assembly;

		public static string ExecutablePath => MainAssembly.Location;

		public static string ExecutableName => Path.GetFileNameWithoutExtension(ExecutablePath);

		/// <summary>
		/// The file the operating system started: the application host, or dotnet itself.
		/// </summary>
		public static string OuterExecutablePath => Environment.ProcessPath;

		public static FileVersionInfo ExecutableVersionInfo => File.Exists(ExecutablePath) ? FileVersionInfo.GetVersionInfo(ExecutablePath) : null;

		public static Version AssemblyVersion => MainAssembly.GetName().Version;

		public static DateTime BuildTime => File.Exists(ExecutablePath) ? File.GetLastWriteTime(ExecutablePath) : DateTime.MinValue;

		/// <summary>
		/// The configuration the executable was built in ("Debug", "Release").
		/// </summary>
		public static string BuildType => MainAssembly.GetCustomAttribute<AssemblyConfigurationAttribute>()?.Configuration ?? string.Empty;

		public static bool IsInDevelopmentMode => BuildType == "Debug";

		public static string MachineName => Environment.MachineName;

		public static OperatingSystem OSVersion => Environment.OSVersion;

		public static Architecture Architecture => Environment.Is64BitProcess ? Architecture.X64 : Architecture.X86;

		public static int GetProcessId()
		{
			return Environment.ProcessId;
		}
	}
}
