using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace PRIRORA.ControlRoomCore.Tests
{
    /// <summary>
    /// The D2XX stand-in's settings for this test run: the devices it presents come from a file the
    /// tests rewrite, and the bytes written to them are appended to a log. They are set before any
    /// test runs, natively too (the stand-in reads them with getenv, which .NET's own environment
    /// doesn't reach on Linux); programs started as processes inherit them.
    /// </summary>
    internal static class SimulatedDevices
    {
        /// <summary>
        /// A device the tile manager doesn't claim (it takes "PRIRORA Control I/F").
        /// </summary>
        public const string TestDevice = "TEST0001:Test Device";

        private static readonly string s_dir = Path.Combine(Path.GetTempPath(), "ControlRoomCoreTests-ssld2xx-" + Environment.ProcessId);
        public static readonly string DevicesFile = Path.Combine(s_dir, "devices.txt");
        public static readonly string LogFile = Path.Combine(s_dir, "written.bin");

        [ModuleInitializer]
        internal static void SetUp()
        {
            Directory.CreateDirectory(s_dir);
            Present(TestDevice);
            SetVariable("SSLD2XX_DEVICES", "@" + DevicesFile);
            SetVariable("SSLD2XX_LOG", LogFile);
        }

        public static void Present(string devices)
        {
            File.WriteAllText(DevicesFile, devices);
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs = 15000)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.ElapsedMilliseconds > timeoutMs)
                {
                    return false;
                }
                Thread.Sleep(200);
            }
            return true;
        }

        private static void SetVariable(string name, string value)
        {
            Environment.SetEnvironmentVariable(name, value);
            if (!OperatingSystem.IsWindows())
            {
                setenv(name, value, 1);
            }
        }

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);
    }
}
