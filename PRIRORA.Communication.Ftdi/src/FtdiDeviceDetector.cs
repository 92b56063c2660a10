/*
 * Detects FTDI devices for a wider device-detection framework and watches for connected-device
 * count changes in the background. The static constructor adds FTDI diagnostic commands to the
 * command interpreter. It then creates and registers a background polling thread, which it starts
 * only when the driver library is present, and on Unix variants it logs the helper library's
 * version numbers. The thread polls the driver's device count at a shared static interval and asks
 * for redetection when the count changes. DetectDevices then builds communication objects from the
 * driver's device-info nodes. The interval field is read on every loop pass, so a new value
 * applies from the next wait.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;

namespace PRIRORA.Communication.Ftdi
{
    /// <summary>
    /// Implements the IDetectsDevices contract for FTDI hardware, with instance members mostly
    /// forwarding to the static driver wrapper.
    /// </summary>
    public class FtdiDeviceDetector : IDetectsDevices
    {
        #region Private Properties
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FtdiDeviceDetector", SourceLevels.Warning);
        /// <summary>
        /// Separate source for the Unix helper's version messages, kept at Information level so
        /// those messages appear while the detector's own source shows only warnings and above.
        /// </summary>
        static readonly SeverityTraceSource s_libraryTrace = new SeverityTraceSource("FtdiUnixHelper", SourceLevels.Information);

        private const int DefaultCheckNumDeviceIntervalMs = 1000;
        /// <summary>
        /// Passed straight to WaitOne, so -1 makes the polling thread wait only for shutdown and 0
        /// makes it poll without pausing.
        /// </summary>
        static int s_checkNumDeviceIntervalMs = DefaultCheckNumDeviceIntervalMs;
        /// <summary>
        /// Last count seen by the polling thread; starting at 0 means the first poll that finds any
        /// device triggers a redetection.
        /// </summary>
        static uint s_numDevices = 0;
        static readonly Thread s_checkNumDevicesThread;
        #endregion

        static FtdiDeviceDetector()
        {
            // create cmd line interface items
            // One of the first things we do is add to the command line interpreter,
            // so programs can use this through the command line.
            AddTerminalCommands();

            // create thread
            s_checkNumDevicesThread = new Thread(CheckDeviceCountThread);
            // Background so the polling thread never keeps the process alive on exit.
            s_checkNumDevicesThread.IsBackground = true;
            s_checkNumDevicesThread.Name = "FtdiDeviceDetectorNumDevicesThread";
            ThreadManager.Add(s_checkNumDevicesThread);

            // always create the thread, so that settings can be tweaked before it is started
            // check if the library is present before starting the thread
            if (FtdiDriver.LibraryIsPresent())
            {
                // Without the library the thread is never started, so no polling happens and
                // s_numDevices stays 0.
                s_checkNumDevicesThread.Start();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, "Unable to find Ftdi Library. Unable to start device monitoring thread");
            }

            // platform-specific logging
            if (ProcessUtil.SoftwarePlatform.IsUnixVariant())
            {
                // get and log version information
                string compatibilityVersion = FtdiDriverUnixHelper.GetCompatibilityVersion().ToString("0.0", CultureInfo.InvariantCulture);
                string currentVersion = FtdiDriverUnixHelper.GetCurrentVersion().ToString("0.0", CultureInfo.InvariantCulture);

                if (!String.IsNullOrWhiteSpace(compatibilityVersion))
                {
                    s_libraryTrace.TraceEvent(TraceEventType.Information, 0, "CompatibilityVersion: {0}.", compatibilityVersion);
                }
                else
                {
                    s_libraryTrace.TraceEvent(TraceEventType.Warning, 0, "Could not get compatibilityVersion.");
                }

                if (!String.IsNullOrWhiteSpace(currentVersion))
                {
                    s_libraryTrace.TraceEvent(TraceEventType.Information, 0, "CurrentVersion: {0}.", currentVersion);
                }
                else
                {
                    s_libraryTrace.TraceEvent(TraceEventType.Warning, 0, "Could not get currentVersion.");
                }
            }
        }

        #region Thread
        /// <summary>
        /// Polling loop that runs until shutdown; each pass waits one interval before checking, so
        /// the first check comes one interval after start.
        /// </summary>
        static void CheckDeviceCountThread()
        {
            ThreadManager.Add();

            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                // WaitOne returns true when the shutdown event is signalled, ending the thread at
                // once without the final trace below.
                if (LifetimeManagement.ApplicationHasBegunShuttingDownEvent.WaitOne(s_checkNumDeviceIntervalMs))
                {
                    return;
                }

                uint newNumDevices;
                // A failed count leaves s_numDevices unchanged and prompts nothing; only a
                // successful, different count counts as a change, e.g. Was 0, now 2.
                if (FtdiDriver.GetNumDevices(out newNumDevices) && s_numDevices != newNumDevices)
                {
                    string reason = String.Format("Number of detected Ftdi devices has changed. Was {0}, now {1}", s_numDevices, newNumDevices);
                    s_trace.TraceEvent(TraceEventType.Verbose, reason);
                    s_numDevices = newNumDevices;

                    PriroraDeviceDetector.PromptRedetection(reason);
                }
            }
            // Reached only when the shutdown flag is seen at the loop test rather than through the
            // signalled wait.
            s_trace.TraceEvent(TraceEventType.Information, "CheckDeviceCountCallback is shutting down.");
        }
        #endregion

        public string DetectionType
        {
            get
            {
                return "Ftdi";
            }
        }

        /// <summary>
        /// Lets callers check for the driver library through the interface before relying on
        /// detection.
        /// </summary>
        public bool LibraryIsPresent()
        {
            return FtdiDriver.LibraryIsPresent();
        }

        #region version
        /// <summary>
        /// On failure the out value stays "unknown" and false is returned, so callers can still
        /// print something.
        /// </summary>
        private static bool GetLibraryVersion(out string libraryVersion)
        {
            libraryVersion = "unknown";

            FtdiDriver.FT_STATUS status;
            uint libVersion;
            if ((status = FtdiDriver.GetLibraryVersion(out libVersion)) != FtdiDriver.FT_STATUS.FT_OK)
            {
                s_trace.TraceEvent(TraceEventType.Warning, string.Format("Ftdi failed to get Library version: {0}", status));
                return false;
            }

            // Takes the low three bytes as hex parts and drops the top byte, e.g. 0x00021204 gives
            // "2.12.4".
            libraryVersion = String.Format("{0:x}.{1:x}.{2:x}", (libVersion >> 16) & 0xff, (libVersion >> 8) & 0xff, libVersion & 0xff);
            return true;
        }
        #endregion

        /// <summary>
        /// Explicit implementation delegating to the static method, so the interface and the
        /// LibraryVersion command share one path.
        /// </summary>
        bool IDetectsDevices.GetLibraryVersion(out string libraryVersion)
        {
            return FtdiDeviceDetector.GetLibraryVersion(out libraryVersion);
        }

        /// <summary>
        /// On driver failure devices is null and false is returned; zero nodes gives an empty list
        /// and true.
        /// </summary>
        public bool DetectDevices(out List<PriroraDeviceCommunication> devices)
        {
            FtdiDriver.FT_STATUS status;
            List<FtdiDriver.FT_DEVICE_LIST_INFO_NODE> deviceInfo;
            if ((status = FtdiDriver.GetDeviceListStruct(out deviceInfo)) != FtdiDriver.FT_STATUS.FT_OK)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("Ftdi detection error: {0}", status));
                devices = null;
                return false;
            }
            devices = new List<PriroraDeviceCommunication>();
            s_trace.TraceEvent(TraceEventType.Verbose, "Found {0} devices", deviceInfo.Count);

            foreach (FtdiDriver.FT_DEVICE_LIST_INFO_NODE device in deviceInfo)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, string.Format("{0}", device));
                // Each node is turned into a communication object by FtdiDeviceCommunication,
                // which may reuse and update an existing instance for that node.
                devices.Add(FtdiDeviceCommunication.GetInstanceForDeviceNodeAndUpdate(device));
            }
            return true;
        }

        private static void AddTerminalCommands()
        {
            // FindOrAddLevel reuses an existing "FTDI" level, so these commands join any others
            // already registered there.
            CmdLevel diagnostics = Singleton<Interp>.Instance.FindOrAddLevel("FTDI", "FTDI Library Diagnostics");
            diagnostics.AddCmd(new Cmd("LibraryVersion", "Show the library version", VersionCmd));
            diagnostics.AddCmd(new Cmd("ListDevicesTest", "Shows information about ListDevices", delegate(UserArgumentValues x) { FtdiDriver.ListDevicesTest(); }));
            diagnostics.AddCmd(new Cmd("GetNumDevices", "Uses ListDevices to get the number of connected ftdi devices", GetNumDevicesCmd));
            diagnostics.AddCmd(new Cmd("ShowDetectorDiagnostics", "Writes diagnostics related to the device detection", delegate(UserArgumentValues x) { FtdiDriver.WriteDiagnosticsDataToCommandLine(); }));
            // The argument is parsed and range-checked by the private handler below before
            // reaching the public setter.
            diagnostics.AddCmd(new Cmd("SetCheckDeviceNumInterval", "Sets the interval in milliseconds between checking how many devices there are", SetCheckDeviceNumInterval,
                new MandatoryArgument("CheckDeviceNumInterval", "Number of milliseconds to wait between checking the number of devices connected. Enter \"-1\" for infinite timeout.")
            ));
        }

        /// <summary>
        /// Console output, since this runs as a terminal command.
        /// </summary>
        private static void VersionCmd()
        {
            string version;
            if (GetLibraryVersion(out version))
            {
                Console.WriteLine("Library version: " + version);
            }
            else
            {
                Console.WriteLine("Failed to get library version.");
            }
        }

        private static void GetNumDevicesCmd()
        {
            uint numDevices;
            if (FtdiDriver.GetNumDevices(out numDevices))
            {
                Console.WriteLine(String.Format("Ftdi driver detected {0} device(s).", numDevices));
            }
            else
            {
                Console.WriteLine("Ftdi driver failed to get number of devices.");
            }
        }

        /// <summary>
        /// Public setter with no validation; the polling thread picks up the new value on its next
        /// wait, and the trace logs old and new values first.
        /// </summary>
        public static void SetCheckDeviceNumInterval(int checkNumDeviceIntervalMs)
        {
            s_trace.TraceEvent(TraceEventType.Information, String.Format("SetCheckDeviceNumInterval: Updating check devices interval. Was {0}ms, now {1}ms.", s_checkNumDeviceIntervalMs, checkNumDeviceIntervalMs));
            s_checkNumDeviceIntervalMs = checkNumDeviceIntervalMs;
        }
        /// <summary>
        /// Command handler: a missing or non-integer argument logs a warning and leaves the
        /// interval unchanged.
        /// </summary>
        private static void SetCheckDeviceNumInterval(UserArgumentValues args)
        {
            int value;
            if (!args.GetInt32ValueForArgument("CheckDeviceNumInterval", out value))
            {
                s_trace.TraceEvent(TraceEventType.Warning, "SetCheckDeviceNumInterval: You must supply an integer value for the check devices interval.");
                return;
            }
            // -1 is allowed through as an infinite wait; anything lower, e.g. -5, is replaced with
            // the 1000 ms default.
            if (value < -1)
            {
                value = DefaultCheckNumDeviceIntervalMs;
                s_trace.TraceEvent(TraceEventType.Warning, String.Format("SetCheckDeviceNumInterval: Received invalid value for milliseconds. Defaulting to {0}ms.", value));
            }
            SetCheckDeviceNumInterval(value);
        }

        /// <summary>
        /// Forwards to the driver's shared diagnostics, the same output as the
        /// ShowDetectorDiagnostics command.
        /// </summary>
        public void WriteDiagnosticsDataToCommandLine()
        {
            FtdiDriver.WriteDiagnosticsDataToCommandLine();
        }

        /// <summary>
        /// Clears the driver's shared diagnostics counters.
        /// </summary>
        public void ResetDiagnosticsData()
        {
            FtdiDriver.ResetDiagnosticsData();
        }
    }
}
