/*
 * Wraps a native serial-bridge library, bound by P/Invoke under the base name in LibraryFileName,
 * in static methods that mostly hand back its FT_STATUS codes instead of throwing. Nearly every
 * wrapper runs its native call inside a UsingStopwatch that files the timing under a fixed key in
 * s_functionTimingDiagnostics, and in most of them a catch turns any exception into FT_OTHER_ERROR
 * after tracing it. The usual order is: enumerate with GetDeviceList or GetDeviceListStruct, open
 * one device by serial number to get a handle, configure, read and write through the handle-taking
 * wrappers, then Close it. Enumeration, opening and closing share s_ftdiDriverLock. On non-Windows
 * platforms the static constructor registers extra vendor and product ids before any of these
 * calls runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using PRIRORA.Diagnostics.Timing;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using NativeInterop = PRIRORA.UtilsLib.NativeInterop;
using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;

namespace PRIRORA.Communication.Ftdi
{
    /// <summary>
    /// All state is static and process-wide: the timing table, its mutex and the driver lock are
    /// shared by every caller and every device handle.
    /// </summary>
    public static class FtdiDriver
    {
        /// <summary>
        /// Passed to each UsingStopwatch as well as used directly, so timing reports and the
        /// wrappers' warnings and errors go to the same trace source.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Communication.FtdiDriver", SourceLevels.Information);

        /// <summary>
        /// One timing record per native entry point, keyed by the exact strings the wrappers use as
        /// indexers. FT_ListDevices has four keys, one per listing mode, so each mode is timed on
        /// its own. No key is ever added after this initializer. A wrapper that indexes with a
        /// misspelled key throws KeyNotFoundException: its catch turns that into FT_OTHER_ERROR,
        /// and in the wrappers without a catch it reaches the caller.
        /// </summary>
        private static readonly Dictionary<string, UsingStopwatch.UsingStopwatchData> s_functionTimingDiagnostics =
            new Dictionary<string, UsingStopwatch.UsingStopwatchData>
            {
                { "FT_SetVIDPID", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_GetDriverVersion", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_GetLibraryVersion", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_SetDataCharacteristics", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_SetFlowControl", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_SetBaudRate", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_SetTimeouts", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_SetLatencyTimer", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_GetLatencyTimer", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_SetEventNotification", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_SetBreakOn", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_SetBreakOff", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_StopInTask", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_RestartInTask", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_Purge", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_GetModemStatus", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_GetQueueStatus", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_GetStatus", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_ResetDevice", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_ResetPort", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_CyclePort", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_OpenEx", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_Close", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_ListDevices FT_LIST_NUMBER_ONLY", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_ListDevices FT_OPEN_BY_SERIAL_NUMBER", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_ListDevices FT_OPEN_BY_DESCRIPTION", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_ListDevices FT_OPEN_BY_LOCATION", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_CreateDeviceInfoList", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_GetDeviceInfoDetail", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_GetDeviceInfoList", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_Read", new UsingStopwatch.UsingStopwatchData(1) },
                { "FT_Write", new UsingStopwatch.UsingStopwatchData(1) },
            };

        /// <summary>
        /// Taken only by WriteDiagnosticsDataToLog, and with a zero wait, so concurrent dumps
        /// collapse into one instead of queuing behind each other.
        /// </summary>
        private static readonly Mutex s_functionTimingDiagnosticsMutex = new Mutex();
        /// <summary>
        /// Bare base name shared by every DllImport below and by LibraryIsPresent, which adds each
        /// platform's prefix and extension itself.
        /// </summary>
        private const string LibraryFileName = "ssld2xx";          // Windows: ssld2xx.dll

        /// <summary>
        /// Prints each key that has samples to the console, as a summary line followed by a
        /// detailed line. Keys with no samples go to the trace source instead, so the console lists
        /// only the calls that were measured.
        /// </summary>
        public static void WriteDiagnosticsDataToCommandLine()
        {
            Console.WriteLine(" Showing Ftdi driver timing diagnostics");
            foreach (KeyValuePair<string, UsingStopwatch.UsingStopwatchData> usingStopwatchData in s_functionTimingDiagnostics)
            {
                if (usingStopwatchData.Value.AnySamples)
                {
                    Console.WriteLine(usingStopwatchData.Key + ": " + usingStopwatchData.Value.ToAvgMinMaxAndCountString());
                    Console.WriteLine(usingStopwatchData.Value.ToDetailedTimingString());
                }

                else
                {
                    s_trace.TraceEvent(TraceEventType.Information, usingStopwatchData.Key + ": No profiling information yet");
                }
            }
        }

        /// <summary>
        /// Passed as a delegate to every UsingStopwatch, so it can be invoked from timing code on
        /// whichever thread made the native call. It writes the same report as
        /// WriteDiagnosticsDataToCommandLine, but every line goes to the trace source.
        /// </summary>
        private static void WriteDiagnosticsDataToLog()
        {
            bool locked = false;
            try
            {
                try
                {
                    // WaitOne(0) returns at once. If another thread is already dumping, this call
                    // writes nothing and returns instead of blocking a native-call thread behind a
                    // long log dump.
                    locked = s_functionTimingDiagnosticsMutex.WaitOne(0);
                }
                catch (AbandonedMutexException)
                {
                    // A previous thread took a hold of this mutex and the appdomain is ending so we should just carry on
                    locked = true;
                }

                if (locked == true)
                {
                    s_trace.TraceEvent(TraceEventType.Information, " Showing Ftdi driver timing diagnostics");
                    foreach (KeyValuePair<String, UsingStopwatch.UsingStopwatchData> usingStopwatchData in s_functionTimingDiagnostics)
                    {
                        if (usingStopwatchData.Value.AnySamples)
                        {
                            s_trace.TraceEvent(TraceEventType.Information, usingStopwatchData.Key + ": " + usingStopwatchData.Value.ToAvgMinMaxAndCountString());
                            s_trace.TraceEvent(TraceEventType.Information, usingStopwatchData.Value.ToDetailedTimingString());
                        }

                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Information, usingStopwatchData.Key + ": No profiling information yet");
                        }
                    }
                }
            }
            finally
            {
                // Release only when this thread acquired the mutex here, including the abandoned
                // case where the exception still grants ownership. ReleaseMutex on a mutex the
                // thread does not own throws ApplicationException.
                if (locked == true)
                {
                    s_functionTimingDiagnosticsMutex.ReleaseMutex();
                }
            }

        }

        /// <summary>
        /// Clears each record in place. The keys stay, so later calls keep collecting timings under
        /// the same names.
        /// </summary>
        public static void ResetDiagnosticsData()
        {
            Console.WriteLine("Resetting diagnostics data");
            foreach (KeyValuePair<string, UsingStopwatch.UsingStopwatchData> usingStopwatchData in s_functionTimingDiagnostics)
            {
                usingStopwatchData.Value.Clear();
            }
        }

        /// <summary>
        /// Checks only that the file exists where this platform expects it; nothing is loaded, so a
        /// file that exists but cannot load still yields true. A missing file returns false with a
        /// warning naming the path. An unrecognised platform returns false with a different
        /// warning.
        /// </summary>
        public static bool LibraryIsPresent()
        {
            bool libraryIsPresent = false;
            string libraryPath = string.Empty;

            //On windows platforms this library is a native Windows library and
            //must be present in the Windows system folder
            if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
            {
                string file = LibraryFileName + ".dll"; //Windows: ssld2xx.dll
                // SpecialFolder.System resolves to the operating system's system directory, so the
                // check looks there and not beside the application.
                libraryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), file);
                libraryIsPresent = File.Exists(libraryPath);
            }

            //On MacOs platform this library must be present in the
            //AppDomain.CurrentDomain.BaseDirectory folder.
            else if (ProcessUtil.SoftwarePlatform.IsMacOS())
            {
                string file = LibraryFileName + ".dylib"; //macOS: ssld2xx.dylib
                libraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                libraryIsPresent = File.Exists(libraryPath);
            }

            //On linux platforms this library is the mono library which must be
            //present in the AppDomain.CurrentDomain.BaseDirectory folder.
            else if (ProcessUtil.SoftwarePlatform.IsLinux())
            {
                string file = "lib" + LibraryFileName + ".so"; //Others: libssld2xx.so
                libraryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                libraryIsPresent = File.Exists(libraryPath);
            }

            //We don't expect this situation to occur
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, "Ftdi Driver is unable to determine the OS platform");
            }

            // libraryPath stays empty only on the unrecognised-platform branch, which has already
            // warned. This test therefore avoids a second warning that would carry an empty path.
            if (!libraryIsPresent && !string.IsNullOrEmpty(libraryPath))
            {
                s_trace.TraceEvent(TraceEventType.Warning, "Ftdi unable to find library in '" + libraryPath + "'");
            }

            return libraryIsPresent;
        }

        /// <summary>
        /// Runs once, before the first use of any FtdiDriver member and after all static field
        /// initializers, so s_trace and the timing table are ready when SetVidPid uses them. On
        /// non-Windows platforms it registers one vendor id with each product id in the list; the
        /// fourth id is added only when Options.Options.SupportsPrirora12Tile is true. Windows is
        /// skipped because SetVidPid returns FT_NOT_SUPPORTED there. A failed registration is
        /// traced and the loop moves on, so type initialisation does not fail because of it.
        /// </summary>
        static FtdiDriver()
        {
            if (!ProcessUtil.SoftwarePlatform.IsWindowsVariant())
            {
                uint vendorId = 0x31E9;
                var pidsToRegister = new List<uint> { 0x21, 0x23, 0x25 };

                if (Options.Options.SupportsPrirora12Tile)
                {
                    pidsToRegister.Add(0x24);
                }

                foreach (var pid in pidsToRegister)
                {
                    if (SetVidPid(vendorId, pid) != FT_STATUS.FT_OK)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, String.Format("Ftdi failed to register vid 0x{0:x4} and pid 0x{1:x4}", vendorId, pid));
                    }
                }
            }
        }
        
        /// <summary>
        /// Serialises the calls that enumerate devices or open and close handles: GetDeviceList,
        /// GetDeviceListStruct, OpenBySerialNumber and Close. The per-handle configuration, read,
        /// write and status wrappers do not take it, so callers sharing a handle across threads
        /// must order those calls themselves.
        /// </summary>
        private static readonly object s_ftdiDriverLock = new object();

        #region Enums and Structs

        /// <summary>
        /// The native return value is reinterpreted directly as this enum, so each number must
        /// equal the library's own code. A code the enum does not name still comes through as its
        /// raw number.
        /// </summary>
        public enum FT_STATUS : uint
        {
            FT_OK = 0,
            FT_INVALID_HANDLE = 1,
            FT_DEVICE_NOT_FOUND = 2,
            FT_DEVICE_NOT_OPENED = 3,
            FT_IO_ERROR = 4,
            FT_INSUFFICIENT_RESOURCES = 5,
            FT_INVALID_PARAMETER = 6,
            FT_INVALID_BAUD_RATE = 7,
            FT_DEVICE_NOT_OPENED_FOR_ERASE = 8,
            FT_DEVICE_NOT_OPENED_FOR_WRITE = 9,
            FT_FAILED_TO_WRITE_DEVICE = 10,
            FT_EEPROM_READ_FAILED = 11,
            FT_EEPROM_WRITE_FAILED = 12,
            FT_EEPROM_ERASE_FAILED = 13,
            FT_EEPROM_NOT_PRESENT = 14,
            FT_EEPROM_NOT_PROGRAMMED = 15,
            FT_INVALID_ARGS = 16,
            FT_NOT_SUPPORTED = 17,
            FT_OTHER_ERROR = 18,
            FT_DEVICE_LIST_NOT_READY = 19,
        }

        /// <summary>
        /// Chip type that the info-list calls write into each node. The numbers are what the
        /// library writes, so renumbering them would mislabel devices.
        /// </summary>
        public enum FT_DEVICE : uint
        {
            FT_DEVICE_BM = 0,
            FT_DEVICE_AM = 1,
            FT_DEVICE_100AX = 2,
            FT_DEVICE_UNKNOWN = 3,
            FT_DEVICE_2232C = 4,
            FT_DEVICE_232R = 5,
            FT_DEVICE_2232H = 6,
            FT_DEVICE_4232H = 7,
            FT_DEVICE_232H = 8,
            FT_DEVICE_X_SERIES = 9,
            FT_DEVICE_4222H_0 = 10,
            FT_DEVICE_4222H_1_2 = 11,
            FT_DEVICE_4222H_3 = 12,
            FT_DEVICE_4222_PROG = 13,
            FT_DEVICE_900 = 14,
            FT_DEVICE_930 = 15,
            FT_DEVICE_UMFTPD3A = 16,
        }

        /// <summary>
        /// Bits of the Flags field in a device info node. Test them bitwise, since both can be set
        /// at once.
        /// </summary>
        [Flags]
        public enum FT_DEVICE_INFO_FLAGS : uint
        {
            FT_DI_FLAGS_OPENED = 0x00000001,
            FT_DI_FLAGS_HISPEED = 0x00000002,
        }

        /// <summary>
        /// Mask passed to SetEventNotification and returned as eventStatus by GetStatus. Values
        /// combine with |.
        /// </summary>
        [Flags]
        public enum FT_EVENT_FLAGS : uint
        {
            FT_EVENT_RXCHAR = 0x00000001,
            FT_EVENT_MODEM_STATUS = 0x00000002,
            FT_EVENT_LINE_STATUS = 0x00000004,
        }

        /// <summary>
        /// Flags for the three FT_ListDevices overloads. ListDevicesTest uses FT_LIST_NUMBER_ONLY
        /// alone to get just the count, and combines one FT_OPEN_BY_* flag with FT_LIST_ALL to
        /// fetch every entry of that kind in one call.
        /// </summary>
        [Flags]
        public enum FT_LIST_FLAGS : uint
        {
            FT_OPEN_BY_SERIAL_NUMBER = 0x00000001,
            FT_OPEN_BY_DESCRIPTION = 0x00000002,
            FT_OPEN_BY_LOCATION = 0x00000004,
            FT_LIST_NUMBER_ONLY = 0x80000000,
            FT_LIST_BY_INDEX = 0x40000000,
            FT_LIST_ALL = 0x20000000,
        }

        /// <summary>
        /// Selects which queues Purge clears; Purge clears both unless told otherwise.
        /// </summary>
        [Flags]
        public enum FT_PURGE_FLAGS : uint
        {
            FT_PURGE_RX = 0x00000001,
            FT_PURGE_TX = 0x00000002,
        }

        /// <summary>
        /// Cast to byte in SetDataCharacteristics, so each value is the raw byte handed to the
        /// library.
        /// </summary>
        public enum FT_DATA_BITS : byte
        {
            FT_BITS_8 = 8,
            FT_BITS_7 = 7,
        }

        /// <summary>
        /// The numbers are the library's codes, not stop-bit counts: one stop bit is sent as 0.
        /// </summary>
        public enum FT_STOP_BITS : byte
        {
            FT_STOP_BITS_1 = 0,
            FT_STOP_BITS_2 = 2,
        }

        public enum FT_PARITY : byte
        {
            FT_PARITY_NONE = 0,
            FT_PARITY_ODD = 1,
            FT_PARITY_EVEN = 2,
            FT_PARITY_MARK = 3,
            FT_PARITY_SPACE = 4,
        }

        /// <summary>
        /// Sent as UInt16 by SetFlowControl. Each mode is a distinct bit value and FT_FLOW_NONE is
        /// zero. The Xon and Xoff bytes in DeviceFlowControl go along with whichever mode is
        /// chosen.
        /// </summary>
        public enum FT_FLOW_CONTROL : ushort
        {
            FT_FLOW_NONE = 0x0000,
            FT_FLOW_RTS_CTS = 0x0100,
            FT_FLOW_DTR_DSR = 0x0200,
            FT_FLOW_XON_XOFF = 0x0400,
        }

        /// <summary>
        /// Each member's value is the baud rate itself, cast to uint in SetBaudRate. The enum names
        /// fourteen rates; an unnamed rate cast to the enum is passed through unchanged.
        /// </summary>
        public enum FT_BAUD_RATE : uint
        {
            FT_BAUD_300 = 300,
            FT_BAUD_600 = 600,
            FT_BAUD_1200 = 1200,
            FT_BAUD_2400 = 2400,
            FT_BAUD_4800 = 4800,
            FT_BAUD_9600 = 9600,
            FT_BAUD_14400 = 14400,
            FT_BAUD_19200 = 19200,
            FT_BAUD_38400 = 38400,
            FT_BAUD_57600 = 57600,
            FT_BAUD_115200 = 115200,
            FT_BAUD_230400 = 230400,
            FT_BAUD_460800 = 460800,
            FT_BAUD_921600 = 921600,
        }

        /// <summary>
        /// Private because only OpenBySerialNumber uses it, with FT_OPEN_BY_SERIAL_NUMBER, which
        /// tells FT_OpenEx how to read its string argument.
        /// </summary>
        [Flags]
        private enum FT_OPEN_EX_FLAGS : uint
        {
            FT_OPEN_BY_SERIAL_NUMBER = 0x00000001,
            FT_OPEN_BY_DESCRIPTION = 0x00000002,
            FT_OPEN_BY_LOCATION = 0x00000004,
        }

        /// <summary>
        /// Marshalling image of one native device-info entry for FT_GetDeviceInfoList. Sequential
        /// layout keeps the fields in declaration order, and the ByValTStr strings are inline
        /// fixed-size character arrays. Field order, types and sizes must therefore match the
        /// native layout exactly, or every entry after the first is read from the wrong offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct FT_DEVICE_LIST_INFO_NODE_STRUCT
        {
            public FT_DEVICE_INFO_FLAGS Flags;
            public FT_DEVICE Type;
            public uint ID;
            public uint LocationId;
            /// <summary>
            /// SizeConst fixes the inline field at 16 characters; on the way back the marshaller
            /// copies it into SerialNumber up to its first zero.
            /// </summary>
            public const int SerialNumberLengthMax = 16;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SerialNumberLengthMax)]
            public string SerialNumber;
            public const int DescriptionLengthMax = 64;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = DescriptionLengthMax)]
            public string Description;
            /// <summary>
            /// Handle as the library reports it for this entry; it is copied unchanged into the
            /// public node.
            /// </summary>
            public IntPtr DeviceHandle;

            /// <summary>
            /// Prints the handle in uppercase hex and the location and id as eight lowercase hex
            /// digits; a location of 417, for example, shows as 0x000001a1.
            /// </summary>
            public override string ToString()
            {
                return string.Format("Serial:{0}, \"{1}\", Handle[0x{2:X}], Type:[{3}], LocationId:0x{4:x8}, Id:0x{5:x8}, Flags:{6} ", SerialNumber, Description, DeviceHandle, Type, LocationId, ID, Flags);
            }
        }

        /// <summary>
        /// Managed copy handed to callers by both list methods, so the marshalling struct never
        /// leaves this class. It has the same fields but plain strings and no layout attributes.
        /// The length constants mirror the struct's and are not enforced here.
        /// </summary>
        public class FT_DEVICE_LIST_INFO_NODE
        {
            public FT_DEVICE_INFO_FLAGS Flags;
            public FT_DEVICE Type;
            public uint ID;
            public uint LocationId;
            public const int SerialNumberLengthMax = 16;
            public string SerialNumber;
            public const int DescriptionLengthMax = 64;
            public string Description;
            public IntPtr DeviceHandle;

            public FT_DEVICE_LIST_INFO_NODE(FT_DEVICE_INFO_FLAGS flags, FT_DEVICE type, uint id,
                uint locationId, string serialNumber, string description, IntPtr deviceHandle)
            {
                Flags = flags;
                Type = type;
                ID = id;
                LocationId = locationId;
                SerialNumber = serialNumber;
                Description = description;
                DeviceHandle = deviceHandle;
            }

            public override string ToString()
            {
                return string.Format("Serial:{0}, \"{1}\", Handle[0x{2:X}], Type:[{3}], LocationId:0x{4:x8}, Id:0x{5:x8}, Flags:{6} ", SerialNumber, Description, DeviceHandle, Type, LocationId, ID, Flags);
            }

        }

        /// <summary>
        /// Settings bundle for SetDataCharacteristics, where each property is cast to byte. An
        /// unset property keeps its enum's zero value; for WordLength that is 0, which names no
        /// member, and 0 is what gets sent.
        /// </summary>
        public class DeviceDataCharacteristics
        {
            public FT_DATA_BITS WordLength { set; get; }
            public FT_STOP_BITS StopBits { set; get; }
            public FT_PARITY Parity { set; get; }
        }

        /// <summary>
        /// Settings for SetFlowControl. Xon and Xoff are passed as raw bytes alongside the mode,
        /// and ToString prints them in hex.
        /// </summary>
        public class DeviceFlowControl
        {
            public FT_FLOW_CONTROL FlowControl { set; get; }
            public byte Xon { set; get; }
            public byte Xoff { set; get; }

            public override string ToString()
            {
                return String.Format("FlowControl: {0} Xon {1:X} Xoff {2:X}", FlowControl, Xon, Xoff);
            }
        }

        #endregion

        #region Other

        /// <summary>
        /// Passes a vendor and product id pair to the library's FT_SetVIDPID. On Windows it returns
        /// FT_NOT_SUPPORTED without calling native code. Any exception, such as the library failing
        /// to load on this first P/Invoke, is traced and mapped to FT_OTHER_ERROR, which the static
        /// constructor then reports as a failed registration.
        /// </summary>
        public static FT_STATUS SetVidPid(uint vid, uint pid)
        {
            try
            {
                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "Windows Ftdi library does not support setting vid and pid.");
                    return FT_STATUS.FT_NOT_SUPPORTED;
                }

                // A return inside using still runs Dispose after the return value has been
                // computed, so the stopwatch covers the whole native call. Every wrapper below
                // relies on the same pattern.
                using (UsingStopwatch usingStopwatch = new UsingStopwatch("FT_SetVIDPID", s_functionTimingDiagnostics["FT_SetVIDPID"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_SetVIDPID(vid, pid);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, string.Format("FT_SetVIDPID failed with {0}", e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// Windows only: elsewhere it returns FT_NOT_SUPPORTED and leaves driverVersion at 0. The
        /// version is the raw uint from the library and is not decoded here.
        /// </summary>
        public static FT_STATUS GetDriverVersion(IntPtr deviceHandle, out UInt32 driverVersion)
        {
            // Assigned first because an out parameter must be set on every path, including the
            // unsupported return and the catch.
            driverVersion = 0;
            try
            {
                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_GetDriverVersion 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_GetDriverVersion"], s_trace, 250, WriteDiagnosticsDataToLog))
                    {
                        return NativeMethods.FT_GetDriverVersion(deviceHandle, out driverVersion);
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "GetDriverVersion is only supported on Windows.");
                    return FT_STATUS.FT_NOT_SUPPORTED;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, string.Format("FT_GetDriverVersion failed with {0}", e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// Same shape as GetDriverVersion but needs no handle: Windows only, and libraryVersion
        /// stays 0 on the unsupported and exception paths.
        /// </summary>
        public static FT_STATUS GetLibraryVersion(out UInt32 libraryVersion)
        {
            libraryVersion = 0;
            try
            {
                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    using (UsingStopwatch usingStopwatch = new UsingStopwatch("FT_GetLibraryVersion", s_functionTimingDiagnostics["FT_GetLibraryVersion"], s_trace, 250, WriteDiagnosticsDataToLog))
                    {
                        return NativeMethods.FT_GetLibraryVersion(out libraryVersion);
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "GetLibraryVersion is only supported on Windows.");
                    return FT_STATUS.FT_NOT_SUPPORTED;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, string.Format("GetLibraryVersion failed with {0}", e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        #endregion

        #region List and Info (includes serial number, description, device handle)

        /// <summary>
        /// Calls FT_CreateDeviceInfoList, throws away the count and returns only the status. It
        /// takes no lock and has no catch, so a native exception reaches the caller.
        /// </summary>
        public static FT_STATUS DEBUG_CreateDeviceInfoList()
        {
            using (UsingStopwatch usingStopwatch = new UsingStopwatch("FT_CreateDeviceInfoList", s_functionTimingDiagnostics["FT_CreateDeviceInfoList"], s_trace, 250, WriteDiagnosticsDataToLog))
            {
                FT_STATUS ftStatus = NativeMethods.FT_CreateDeviceInfoList(out uint numDevs);
                return ftStatus;
            }
        }

        /// <summary>
        /// Console diagnostic that prints each device's serial, description and location with the
        /// FT_ListDevices calls. It first gets the count, then runs three listing passes into
        /// buffers it supplies. A failed pass only prints its status, and that column then reads
        /// Unknown for every device. Nothing here takes s_ftdiDriverLock or catches exceptions.
        /// </summary>
        public static void ListDevicesTest()
        {
            FT_STATUS ftStatus;
            uint numDevs;
            IntPtr[] devSerials, devDescriptions;

            using (UsingStopwatch usingStopwatch = new UsingStopwatch("FT_ListDevices", s_functionTimingDiagnostics["FT_ListDevices FT_LIST_NUMBER_ONLY"], s_trace, 250, WriteDiagnosticsDataToLog))
            {
                // With FT_LIST_NUMBER_ONLY the second argument is not used, so IntPtr.Zero is
                // passed and only the count comes back.
                ftStatus = NativeMethods.FT_ListDevices(out numDevs, IntPtr.Zero, FT_LIST_FLAGS.FT_LIST_NUMBER_ONLY);
            }

            if (ftStatus != FT_STATUS.FT_OK)
            {
                Console.WriteLine(String.Format("FT_ListDevices failed with {0}.", ftStatus));
                return;
            }

            Console.WriteLine(String.Format("FT_ListDevices reports there are {0} devices", numDevs));

            // No devices: return before any unmanaged memory is allocated, so the try/finally
            // below is never entered on this path.
            if (numDevs == 0)
            {
                return;
            }

            // One slot more than there are devices. The loop below allocates only the first
            // numDevs entries, so the last slot stays IntPtr.Zero. For 3 devices, each array holds
            // four pointers and the fourth is zero.
            devSerials = new IntPtr[numDevs + 1];
            devDescriptions = new IntPtr[numDevs + 1];

            // Locations are written back as ints directly, so this array needs no per-device
            // buffers and no extra slot.
            int[] devLocations = new int[numDevs];

            try
            {
                FT_STATUS serialStatus, descriptionStatus, locationStatus;

                for (int devIndex = 0; devIndex < numDevs; devIndex++)
                {
                    devSerials[devIndex] = Marshal.AllocHGlobal(16);         //Serial number is 16 chars (Including terminating 0)
                    devDescriptions[devIndex] = Marshal.AllocHGlobal(64);    //Description is 64 chars (Including terminating 0)

                    // AllocHGlobal does not clear memory, so each buffer is zeroed. An entry the
                    // library leaves untouched then reads back as an empty string instead of
                    // leftover bytes.
                    for (int charLoop = 0; charLoop < 16; charLoop++)
                    {
                        Marshal.WriteByte(devSerials[devIndex], charLoop, 0);
                    }

                    for (int charLoop = 0; charLoop < 64; charLoop++)
                    {
                        Marshal.WriteByte(devDescriptions[devIndex], charLoop, 0);
                    }
                }

                using (UsingStopwatch usingStopwatch = new UsingStopwatch("FT_ListDevices", s_functionTimingDiagnostics["FT_ListDevices FT_OPEN_BY_SERIAL_NUMBER"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    // numDevs is an out argument of every listing call, so after the three passes
                    // it holds the count from the last one, the location pass. That is the count
                    // the print loop uses.
                    serialStatus = NativeMethods.FT_ListDevices(devSerials, out numDevs, FT_LIST_FLAGS.FT_OPEN_BY_SERIAL_NUMBER | FT_LIST_FLAGS.FT_LIST_ALL);
                }

                if (serialStatus != FT_STATUS.FT_OK)
                {
                    Console.WriteLine(String.Format("FT_ListDevices FT_OPEN_BY_SERIAL_NUMBER failed with status {0}", serialStatus));
                }


                using (UsingStopwatch usingStopwatch = new UsingStopwatch("FT_ListDevices", s_functionTimingDiagnostics["FT_ListDevices FT_OPEN_BY_DESCRIPTION"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    descriptionStatus = NativeMethods.FT_ListDevices(devDescriptions, out numDevs, FT_LIST_FLAGS.FT_OPEN_BY_DESCRIPTION | FT_LIST_FLAGS.FT_LIST_ALL);
                }

                if (descriptionStatus != FT_STATUS.FT_OK)
                {
                    Console.WriteLine(String.Format("FT_ListDevices FT_OPEN_BY_DESCRIPTION failed with status {0}", descriptionStatus));
                }

                using (UsingStopwatch usingStopwatch = new UsingStopwatch("FT_ListDevices", s_functionTimingDiagnostics["FT_ListDevices FT_OPEN_BY_LOCATION"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    locationStatus = NativeMethods.FT_ListDevices(devLocations, out numDevs, FT_LIST_FLAGS.FT_OPEN_BY_LOCATION | FT_LIST_FLAGS.FT_LIST_ALL);
                }

                if (locationStatus != FT_STATUS.FT_OK)
                {
                    Console.WriteLine(String.Format("FT_ListDevices FT_OPEN_BY_LOCATION failed with status {0}", locationStatus));
                }

                for (int deviceIndex = 0; deviceIndex < numDevs; deviceIndex++)
                {
                    // Each column checks its own pass's status, so one failed pass does not hide
                    // the others. PtrToStringAnsi reads each buffer up to its first zero byte.
                    string serialNumber = serialStatus == FT_STATUS.FT_OK ? Marshal.PtrToStringAnsi(devSerials[deviceIndex]) : "Unknown";
                    string description = descriptionStatus == FT_STATUS.FT_OK ? Marshal.PtrToStringAnsi(devDescriptions[deviceIndex]) : "Unknown";
                    // Locations print as unpadded lowercase hex; 417 shows as 0x1a1.
                    string location = locationStatus == FT_STATUS.FT_OK ? String.Format("0x{0:x}", devLocations[deviceIndex]) : "Unknown";

                    Console.WriteLine(String.Format("Device {0} has serial '{1}', description: '{2}', location '{3}'", deviceIndex, serialNumber, description, location));
                }
            }

            finally
            {
                // Frees every slot, including the trailing zero and any slots still zero if
                // allocation stopped part way. FreeHGlobal does nothing for IntPtr.Zero.
                devSerials.ForEach(x => Marshal.FreeHGlobal(x));
                devDescriptions.ForEach(x => Marshal.FreeHGlobal(x));
            }
        }

        /// <summary>
        /// Returns true when the count query succeeded, with the count in numDevs; on failure it
        /// traces the status and returns false. Read numDevs only after a true return. No lock is
        /// taken and there is no catch, so an exception reaches the caller.
        /// </summary>
        public static bool GetNumDevices(out UInt32 numDevs)
        {
            numDevs = 0;

            FT_STATUS ftStatus;
            using (UsingStopwatch usingStopwatch = new UsingStopwatch("FT_ListDevices", s_functionTimingDiagnostics["FT_ListDevices FT_LIST_NUMBER_ONLY"], s_trace, 250, WriteDiagnosticsDataToLog))
            {
                ftStatus = NativeMethods.FT_ListDevices(out numDevs, IntPtr.Zero, FT_LIST_FLAGS.FT_LIST_NUMBER_ONLY);
            }

            if (ftStatus != FT_STATUS.FT_OK)
            {
                s_trace.TraceEvent(TraceEventType.Warning, String.Format("GetNumDevices: FT_ListDevices returned status {0}", ftStatus));
                return false;
            }


            s_trace.TraceEvent(TraceEventType.Verbose, "GetNumDevices: FT_ListDevices detected {0} devices.", numDevs);

            return true;
        }

        /// <summary>
        /// Bulk variant of GetDeviceList: it builds the library's device list, then copies every
        /// entry into a pre-sized struct array with a single FT_GetDeviceInfoList call. It returns
        /// the status of that call, or of FT_CreateDeviceInfoList if that failed. With no devices
        /// it returns FT_OK and an empty list. If anything throws it returns FT_OTHER_ERROR with
        /// whatever entries were already added. Both native calls run under s_ftdiDriverLock, so no
        /// open, close or other enumeration from this class runs between them.
        /// </summary>
        public static FT_STATUS GetDeviceListStruct(out List<FT_DEVICE_LIST_INFO_NODE> deviceInfos)
        {
            // Created before the try so the caller always gets a non-null list, even on the error
            // paths.
            deviceInfos = new List<FT_DEVICE_LIST_INFO_NODE>();

            try
            {
                lock (s_ftdiDriverLock)
                {
                    uint numDevs = 0;
                    FT_STATUS ftStatus;

                    using (UsingStopwatch usingStopwatch = new UsingStopwatch("FT_CreateDeviceInfoList", s_functionTimingDiagnostics["FT_CreateDeviceInfoList"], s_trace, 250, WriteDiagnosticsDataToLog))
                    {
                        ftStatus = NativeMethods.FT_CreateDeviceInfoList(out numDevs);
                    }

                    if (ftStatus != FT_STATUS.FT_OK)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, String.Format("Failed to get create device info list with {0}", ftStatus));
                        return ftStatus;
                    }

                    if (numDevs == 0)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, "No Devices detected");
                        return ftStatus;
                    }

                    // Sized from the count just returned. The [Out] marshalling copies native
                    // entries back into this array, so the array must exist before the call.
                    FT_DEVICE_LIST_INFO_NODE_STRUCT[] deviceInfosAsStructs = new FT_DEVICE_LIST_INFO_NODE_STRUCT[numDevs];
                    using (UsingStopwatch usingStopwatch = new UsingStopwatch("FT_GetDeviceInfoList", s_functionTimingDiagnostics["FT_GetDeviceInfoList"], s_trace, 250, WriteDiagnosticsDataToLog))
                    {
                        ftStatus = NativeMethods.FT_GetDeviceInfoList(deviceInfosAsStructs, out numDevs);
                    }


                    // A different count is only traced. The loop below still walks every element
                    // of the array that was allocated.
                    if (numDevs != deviceInfosAsStructs.Length)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, String.Format("FT_CreateDeviceInfoList returned a different number of devices ({0}) than expected ({1})", numDevs, deviceInfosAsStructs.Length));
                    }

                    foreach (FT_DEVICE_LIST_INFO_NODE_STRUCT structNode in deviceInfosAsStructs)
                    {
                        // An empty description is warned about but does not exclude the device.
                        // Only an empty serial number does, since OpenBySerialNumber is the way
                        // devices are opened.
                        if (string.IsNullOrEmpty(structNode.Description))
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, String.Format("Failed to get valid device description for device Id {0}, location 0x{1:X} handle [0x{2:X}] ",
                                structNode.ID, structNode.LocationId, structNode.DeviceHandle));
                        }
                        if (string.IsNullOrEmpty(structNode.SerialNumber))
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, String.Format("Failed to get valid device serial number for device Id {0}, description \"{1}\" location 0x{2:X} handle [0x{3:X}] ",
                                structNode.ID, structNode.Description, structNode.LocationId, structNode.DeviceHandle));
                        }
                        else
                        {
                            FT_DEVICE_LIST_INFO_NODE deviceInfo = new FT_DEVICE_LIST_INFO_NODE(structNode.Flags, structNode.Type, structNode.ID, structNode.LocationId,
                                structNode.SerialNumber, structNode.Description, structNode.DeviceHandle);

                            deviceInfos.Add(deviceInfo);
                        }
                    }
                    return ftStatus;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("GetDeviceList failed with {0}", e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// Per-index variant: after FT_CreateDeviceInfoList it queries each entry with
        /// FT_GetDeviceInfoDetail, trims the strings and keeps only entries with a non-empty
        /// serial. A failed detail query skips that index and the loop continues. The status
        /// returned comes from FT_CreateDeviceInfoList, so per-device failures show only in the
        /// trace. Example: with 3 devices where index 1 fails, the list holds 2 nodes and FT_OK is
        /// returned.
        /// </summary>
        public static FT_STATUS GetDeviceList(out List<FT_DEVICE_LIST_INFO_NODE> deviceInfos)
        {
            deviceInfos = new List<FT_DEVICE_LIST_INFO_NODE>();

            try
            {
               lock (s_ftdiDriverLock)
                {
                    uint numDevs = 0;
                    // Timed with raw Stopwatch timestamps as well as the UsingStopwatch, so this
                    // method can apply its own 1000 ms warning to the create call.
                    long createDeviceInfoListTimestamp = Stopwatch.GetTimestamp();

                    FT_STATUS ftStatus;
                    using (UsingStopwatch usingStopwatch = new UsingStopwatch("FT_CreateDeviceInfoList", s_functionTimingDiagnostics["FT_CreateDeviceInfoList"], s_trace, 250, WriteDiagnosticsDataToLog))
                    {
                        ftStatus = NativeMethods.FT_CreateDeviceInfoList(out numDevs);
                    }
                    float createDeviceInfoListExecutionTimeMs = createDeviceInfoListTimestamp.MillisecondsSinceTimestamp();
                    s_trace.TraceEvent(TraceEventType.Verbose, "FT_CreateDeviceInfoList execution took {0}ms", createDeviceInfoListExecutionTimeMs);

                    // Only a warning: a slow create call still goes on to the detail queries.
                    if (createDeviceInfoListExecutionTimeMs > 1000)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, String.Format("FT_CreateDeviceInfoList execution took unexpectedly long time {0}ms", createDeviceInfoListExecutionTimeMs));
                    }

                    if (ftStatus != FT_STATUS.FT_OK)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, String.Format("Failed to get create device info list with {0}", ftStatus));
                        return ftStatus;
                    }

                    // One timestamp covers the whole detail loop, so the 1000 ms check below
                    // applies to all devices together, not to each one.
                    long ftGetDeviceInfoDetailTimestamp = Stopwatch.GetTimestamp();

                    for (uint index = 0; index < numDevs; index++)
                    {
                        FT_STATUS ftGetDeviceInfoDetailStatus;
                        FT_DEVICE_INFO_FLAGS flags = 0;
                        FT_DEVICE type = FT_DEVICE.FT_DEVICE_BM;
                        uint id = 0;
                        UInt32 locId = 0;
                        // Capacities match the struct's 16- and 64-character fields. The native
                        // call writes into these buffers in place.
                        StringBuilder serialNumber = new StringBuilder(16);
                        StringBuilder description = new StringBuilder(64);
                        IntPtr deviceHandle;

                        using (UsingStopwatch usingStopwatch = new UsingStopwatch("FT_GetDeviceInfoDetail", s_functionTimingDiagnostics["FT_GetDeviceInfoDetail"], s_trace, 250, WriteDiagnosticsDataToLog))
                        {
                            ftGetDeviceInfoDetailStatus = NativeMethods.FT_GetDeviceInfoDetail(index, out flags, out type, out id,
                                out locId, serialNumber, description, out deviceHandle);
                        }
                        if (ftGetDeviceInfoDetailStatus != FT_STATUS.FT_OK)
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, String.Format("Failed to get device info with {0}", ftGetDeviceInfoDetailStatus));
                        }
                        else
                        {
                            // Trimmed so surrounding whitespace never reaches callers or the empty
                            // checks. A serial made only of spaces becomes empty, and that device
                            // is dropped.
                            string deviceSerialNumber = serialNumber.ToString().Trim();
                            string deviceDescription = description.ToString().Trim();

                            if (string.IsNullOrEmpty(deviceDescription))
                            {
                                s_trace.TraceEvent(TraceEventType.Warning, String.Format("Failed to get valid device description for device {0}, Id {1}, location 0x{2:X} handle [{3}] ",
                                    index, id, locId, deviceHandle));
                            }
                            if (string.IsNullOrEmpty(deviceSerialNumber))
                            {
                                s_trace.TraceEvent(TraceEventType.Warning, String.Format("Failed to get valid device serial number for device {0}, Id {1}, description \"{2}\" location 0x{3:X} handle [{4}] ",
                                    index, id, deviceDescription, locId, deviceHandle));
                            }
                            else
                            {
                                FT_DEVICE_LIST_INFO_NODE deviceInfo = new FT_DEVICE_LIST_INFO_NODE(flags, type, id, locId,
                                    deviceSerialNumber, deviceDescription, deviceHandle);
                                deviceInfos.Add(deviceInfo);
                            }
                        }
                    }

                    float ftGetDeviceInfoDetailExecutionTimeMs = ftGetDeviceInfoDetailTimestamp.MillisecondsSinceTimestamp();
                    s_trace.TraceEvent(TraceEventType.Verbose, "FT_GetDeviceInfoDetail execution took {0}ms", ftGetDeviceInfoDetailExecutionTimeMs);
                    if (ftGetDeviceInfoDetailExecutionTimeMs > 1000)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, String.Format("FT_GetDeviceInfoDetail execution took unexpectedly long time {0}ms", ftGetDeviceInfoDetailExecutionTimeMs));
                    }
                    // The create call's status, which is FT_OK here, whatever happened to
                    // individual detail queries.
                    return ftStatus;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("GetDeviceList failed with {0}", e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        #endregion

        #region Open Close

        /// <summary>
        /// Opens the device whose serial number matches, returning the handle in deviceHandle; that
        /// handle is what the configuration, read, write and status wrappers take. It runs under
        /// s_ftdiDriverLock, so it cannot overlap enumeration or Close from this class. The serial
        /// string is marshalled as ANSI.
        /// </summary>
        public static FT_STATUS OpenBySerialNumber(string serialNumber, out IntPtr deviceHandle)
        {
            // Set before the try so the out parameter is assigned on every path, including the
            // catch.
            deviceHandle = IntPtr.Zero;

            Int64 openStartTimestamp = Stopwatch.GetTimestamp();

            try
            {
                lock (s_ftdiDriverLock)
                {
                    // The label includes the serial number, but every device's open is timed under
                    // the one shared FT_OpenEx record.
                    using (UsingStopwatch usingStopwatch = new UsingStopwatch("FT_OpenEx " + serialNumber, s_functionTimingDiagnostics["FT_OpenEx"], s_trace, 250, WriteDiagnosticsDataToLog))
                    {
                        FT_STATUS ftStatus = NativeMethods.FT_OpenEx(serialNumber, FT_OPEN_EX_FLAGS.FT_OPEN_BY_SERIAL_NUMBER, out deviceHandle);
                        return ftStatus;
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("OpenBySerialNumber on device with serial {0} failed with {1}", serialNumber, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }

        }

        #endregion

        #region Configuration

        /// <summary>
        /// Sends word length, stop bits and parity from ddc as three raw bytes. A null ddc throws
        /// inside the try and comes back as FT_OTHER_ERROR, as does any native exception.
        /// </summary>
        public static FT_STATUS SetDataCharacteristics(IntPtr deviceHandle, DeviceDataCharacteristics ddc)
        {
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_SetDataCharacteristics 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_SetDataCharacteristics"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_SetDataCharacteristics(deviceHandle, (byte)ddc.WordLength, (byte)ddc.StopBits, (byte)ddc.Parity);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("SetDataCharacteristics on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// Sends the mode as UInt16 together with the Xon and Xoff bytes. A null deviceFlowControl
        /// ends as FT_OTHER_ERROR through the catch.
        /// </summary>
        public static FT_STATUS SetFlowControl(IntPtr deviceHandle, DeviceFlowControl deviceFlowControl)
        {
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_SetFlowControl 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_SetFlowControl"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_SetFlowControl(deviceHandle, (UInt16)deviceFlowControl.FlowControl, deviceFlowControl.Xon, deviceFlowControl.Xoff);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("SetFlowControl on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// The enum value is the rate itself, so FT_BAUD_115200 is sent as 115200.
        /// </summary>
        public static FT_STATUS SetBaudRate(IntPtr deviceHandle, FT_BAUD_RATE baudRate)
        {
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_SetBaudRate 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_SetBaudRate"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_SetBaudRate(deviceHandle, (uint)baudRate);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("SetBaudRate on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// Both timeouts are in milliseconds and passed straight through; this class applies no
        /// range or zero check.
        /// </summary>
        public static FT_STATUS SetTimeouts(IntPtr deviceHandle, uint readTimeoutMs, uint writeTimeoutMs)
        {
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_SetTimeouts 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_SetTimeouts"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_SetTimeouts(deviceHandle, readTimeoutMs, writeTimeoutMs);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("SetTimeouts on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// The byte type limits the value to 0 through 255 at the call. Any further range check is
        /// left to the native call, whose status is returned as it is.
        /// </summary>
        public static FT_STATUS SetLatencyTimer(IntPtr deviceHandle, byte latencyMs)
        {
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_SetLatencyTimer 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_SetLatencyTimer"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_SetLatencyTimer(deviceHandle, latencyMs);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("SetLatencyTimer on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// latencyMs starts at 0, so the exception path reports 0.
        /// </summary>
        public static FT_STATUS GetLatencyTimer(IntPtr deviceHandle, out byte latencyMs)
        {
            latencyMs = 0;
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_GetLatencyTimer 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_GetLatencyTimer"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_GetLatencyTimer(deviceHandle, out latencyMs);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("GetLatencyTimer on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// The interop marshaller holds a reference on the SafeHandle for the duration of the call,
        /// so the handle cannot be released while the call runs. A null receivedDataEvent throws
        /// inside the try and yields FT_OTHER_ERROR.
        /// </summary>
        public static FT_STATUS SetEventNotification(IntPtr deviceHandle, FT_EVENT_FLAGS eventFlags, IReceivedDataEvent receivedDataEvent)
        {
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_SetEventNotification 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_SetEventNotification"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_SetEventNotification(deviceHandle, eventFlags, receivedDataEvent.SafeHandle);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("SetEventNotification on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        public static FT_STATUS SetBreakOn(IntPtr deviceHandle)
        {
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_SetBreakOn 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_SetBreakOn"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_SetBreakOn(deviceHandle);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("SetBreakOn on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        public static FT_STATUS SetBreakOff(IntPtr deviceHandle)
        {
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_SetBreakOff 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_SetBreakOff"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_SetBreakOff(deviceHandle);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("SetBreakOff on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// StopInTask and RestartInTask keep no state in this class, so any pairing between them is
        /// up to the caller.
        /// </summary>
        public static FT_STATUS StopInTask(IntPtr deviceHandle)
        {
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_StopInTask 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_StopInTask"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_StopInTask(deviceHandle);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("StopInTask on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        public static FT_STATUS RestartInTask(IntPtr deviceHandle)
        {
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_RestartInTask 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_RestartInTask"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_RestartInTask(deviceHandle);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("RestartInTask on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        #endregion

        #region Reading and Writing

        /// <summary>
        /// Clears both the receive and transmit queues by default; pass one flag to clear only that
        /// queue.
        /// </summary>
        public static FT_STATUS Purge(IntPtr deviceHandle, FT_PURGE_FLAGS purgeFlags = FT_PURGE_FLAGS.FT_PURGE_RX | FT_PURGE_FLAGS.FT_PURGE_TX)
        {
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_Purge 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_Purge"], s_trace, 250, WriteDiagnosticsDataToLog))
                {   
                    return NativeMethods.FT_Purge(deviceHandle, purgeFlags);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("Purge on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }

        }

        /// <summary>
        /// Closes under s_ftdiDriverLock, the same lock as opening and enumeration. The caller owns
        /// the handle: this class keeps no record of which handles are open and leaves the caller's
        /// copy unchanged.
        /// </summary>
        public static FT_STATUS Close(IntPtr deviceHandle)
        {

            Int64 closeStartTimestamp = Stopwatch.GetTimestamp();

            try
            {
                lock (s_ftdiDriverLock)
                {
                    using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_Close 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_Close"], s_trace, 250, WriteDiagnosticsDataToLog))
                    {
                        return NativeMethods.FT_Close(deviceHandle);
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("Close on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }

        }

        /// <summary>
        /// Reads into the start of dataBuffer and reports in numBytesRead the count the library
        /// returns. Callers must use that count, not the request. A null dataBuffer throws at the
        /// length check and returns FT_OTHER_ERROR with numBytesRead at 0.
        /// </summary>
        public static FT_STATUS Read(IntPtr deviceHandle, byte[] dataBuffer, uint numBytesToRead, out uint numBytesRead)
        {
            numBytesRead = 0;

            try
            {
                // Compares the request with the managed array's length because the native side
                // writes through a raw address and cannot see the array bounds.
                PriroraAssert.Assert((numBytesToRead <= dataBuffer.Length), "Trying to read more bytes than the provided buffer");

                // The native call gets the buffer address through the PinnedHandle's IntPtr
                // conversion. The handle is disposed only after the native call returns, so it
                // lives for the whole call.
                using (var buffer = new NativeInterop.PinnedHandle(dataBuffer))
                {
                    using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_Read 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_Read"], s_trace, 250, WriteDiagnosticsDataToLog))
                    {
                        return NativeMethods.FT_Read(deviceHandle, (IntPtr)buffer, numBytesToRead, out numBytesRead);
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("Read on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// Example: writing 64 bytes where the library reports 40 written with FT_OK returns FT_OK
        /// and numBytesWritten 40. This method does not compare the two, so a short write is for
        /// the caller to detect. Non-OK statuses are traced before being returned.
        /// </summary>
        public static FT_STATUS Write(IntPtr deviceHandle, byte[] dataBuffer, uint numBytesToWrite, out uint numBytesWritten)
        {
            numBytesWritten = 0;

            try
            {
                PriroraAssert.Assert((numBytesToWrite <= dataBuffer.Length), "Trying to write more bytes than the provided buffer");

                FT_STATUS ftstatus;
                uint nbytes;
                using (var buffer = new NativeInterop.PinnedHandle(dataBuffer))
                {
                    using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_Write 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_Write"], s_trace, 250, WriteDiagnosticsDataToLog))
                    {
                        ftstatus = NativeMethods.FT_Write(deviceHandle, (IntPtr)buffer, numBytesToWrite, out nbytes);
                    }

                    // Copied from the local after the native call, so numBytesWritten stays 0 if
                    // the call throws.
                    numBytesWritten = nbytes;
                }

                if (ftstatus != FT_STATUS.FT_OK)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, String.Format("FT_Write Device handle 0x{0:X} returned FT_STATUS = {1}", deviceHandle, ftstatus));
                }
                return ftstatus;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("Write on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        #endregion

        #region Device Status

        /// <summary>
        /// Returns the library's status word as a raw uint; no bits are decoded here.
        /// </summary>
        public static FT_STATUS GetLineAndModemStatus(IntPtr deviceHandle, out UInt32 modemStatus)
        {
            modemStatus = 0;
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_GetModemStatus 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_GetModemStatus"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_GetModemStatus(deviceHandle, out modemStatus);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("GetLineAndModemStatus on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// A single FT_GetQueueStatus call with no retry, unlike GetQueueStatus below, which
        /// retries on FT_INVALID_HANDLE. Both file their timing under the same FT_GetQueueStatus
        /// key.
        /// </summary>
        public static FT_STATUS GetRxBytesAvailable(IntPtr deviceHandle, out uint numBytesAvailable)
        {
            numBytesAvailable = 0;
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_GetQueueStatus 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_GetQueueStatus"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_GetQueueStatus(deviceHandle, out numBytesAvailable);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("GetRxBytesAvailable on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// Fetches the receive and transmit queue sizes and the pending event flags in one call. If
        /// the status is not FT_OK, or an exception occurs, all three outputs are forced to 0 after
        /// the raw values are traced. Callers therefore never receive values from a failed call.
        /// Example: a failed call that returned an rx count of 12 logs 12 and hands back 0.
        /// </summary>
        public static FT_STATUS GetStatus(IntPtr deviceHandle, out uint amountInRxQueue, out uint amountInTxQueue, out FT_EVENT_FLAGS eventStatus)
        {
            try
            {
                FT_STATUS returnValue;
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_GetStatus 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_GetStatus"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    returnValue = NativeMethods.FT_GetStatus(deviceHandle, out amountInRxQueue, out amountInTxQueue, out eventStatus);
                }

                if (returnValue != FT_STATUS.FT_OK)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, String.Format("FT_GetStatus device [{0}] failed with {1}. Returned rx queue {2}, tx queue {3}, status {4}. Resetting values to 0.", deviceHandle, returnValue, amountInRxQueue, amountInTxQueue, eventStatus));
                    amountInRxQueue = 0;
                    amountInTxQueue = 0;
                    eventStatus = 0;
                }
                return returnValue;
            }
            catch (Exception e)
            {
                // The outputs are assigned again here because the exception may have come before
                // the native call set them.
                s_trace.TraceEvent(TraceEventType.Error, String.Format("FT_GetStatus on device with handle {0} failed with {1}. Resetting values to 0.", deviceHandle, e));
                amountInRxQueue = 0;
                amountInTxQueue = 0;
                eventStatus = 0;
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// On FT_INVALID_HANDLE the query is repeated once, at once and with the same handle, and
        /// the second status is returned whatever it is. Other failures are returned without a
        /// retry. Both attempts fall inside one stopwatch, so a retried call is timed as one under
        /// one label. The catch sets amountInRxQueue to 0 because the out parameter may not have
        /// been set yet.
        /// </summary>
        public static FT_STATUS GetQueueStatus(IntPtr deviceHandle, out uint amountInRxQueue)
        {
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_GetQueueStatus 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_GetQueueStatus"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    FT_STATUS returnValue = NativeMethods.FT_GetQueueStatus(deviceHandle, out amountInRxQueue);   
                    if (returnValue == FT_STATUS.FT_INVALID_HANDLE)
                    {
                        returnValue = NativeMethods.FT_GetQueueStatus(deviceHandle, out amountInRxQueue);
                        // Traced after the retry so the message can carry the retry's status.
                        s_trace.TraceEvent(TraceEventType.Warning, string.Format("Retried GetQueueStatus because Ftdi claimed an invalid handle. Retry status was: {0}", returnValue));
                    }
                    return returnValue;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("GetQueueStatus on device with handle {0} failed with {1}", deviceHandle, e));
                amountInRxQueue = 0;
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        #endregion

        #region Reset Port

        /// <summary>
        /// Available on every platform, unlike ResetPort and CyclePort, which run only on Windows
        /// here.
        /// </summary>
        public static FT_STATUS ResetDevice(IntPtr deviceHandle)
        {
            try
            {
                using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_ResetDevice 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_ResetDevice"], s_trace, 250, WriteDiagnosticsDataToLog))
                {
                    return NativeMethods.FT_ResetDevice(deviceHandle);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("ResetDevice on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// On non-Windows platforms it returns FT_NOT_SUPPORTED without calling the library.
        /// </summary>
        public static FT_STATUS ResetPort(IntPtr deviceHandle)
        {
            try
            {
                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_ResetPort 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_ResetPort"], s_trace, 250, WriteDiagnosticsDataToLog))
                    {
                        return NativeMethods.FT_ResetPort(deviceHandle);
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "ResetPort is only supported on Windows.");
                    return FT_STATUS.FT_NOT_SUPPORTED;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("ResetPort on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>
        /// Windows only, like ResetPort; elsewhere it returns FT_NOT_SUPPORTED without a native
        /// call.
        /// </summary>
        public static FT_STATUS CyclePort(IntPtr deviceHandle)
        {
            try
            {
                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    using (UsingStopwatch usingStopwatch = new UsingStopwatch(string.Format("FT_CyclePort 0x{0:X}", deviceHandle), s_functionTimingDiagnostics["FT_CyclePort"], s_trace, 250, WriteDiagnosticsDataToLog))
                    {
                        return NativeMethods.FT_CyclePort(deviceHandle);
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "CyclePort is only supported on Windows.");
                    return FT_STATUS.FT_NOT_SUPPORTED;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, String.Format("CyclePort on device with handle {0} failed with {1}", deviceHandle, e));
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        #endregion

        #region NativeMethods

        /// <summary>
        /// Every entry binds to LibraryFileName without an extension, so the runtime's probing adds
        /// the platform prefix and suffix, matching the names LibraryIsPresent checks. The library
        /// is loaded on the first call to any of these. A load failure then surfaces as an
        /// exception, which the wrappers with a catch turn into FT_OTHER_ERROR. StdCall affects
        /// only 32-bit Windows; other platforms ignore it.
        /// </summary>
        private static class NativeMethods
        {
            #region Other

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)] // Linux only
            internal static extern FT_STATUS FT_SetVIDPID(UInt32 vid, UInt32 pid);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_GetDriverVersion(IntPtr deviceHandle, out UInt32 driverVersion);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_GetLibraryVersion(out UInt32 libraryVersion);

            #endregion

            #region List and Info (includes serial number, description, device handle)

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_CreateDeviceInfoList(out uint numDevs);

            /// <summary>
            /// [Out] LPArray: the caller allocates the array, and after the call the marshaller
            /// copies the native entries back into it, one struct at a time, using the sequential
            /// layout.
            /// </summary>
            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_GetDeviceInfoList([Out][MarshalAs(UnmanagedType.LPArray)] FT_DEVICE_LIST_INFO_NODE_STRUCT[] pDest, out uint numDevs);

            /// <summary>
            /// Ansi char set with LPStr StringBuilders: the native side writes zero-terminated
            /// bytes into buffers sized from each builder's capacity, which GetDeviceList sets to
            /// 16 and 64.
            /// </summary>
            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
            internal static extern FT_STATUS FT_GetDeviceInfoDetail(uint index, out FT_DEVICE_INFO_FLAGS flags,
                out FT_DEVICE type, out uint id, out uint locId,
                [MarshalAs(UnmanagedType.LPStr)] StringBuilder serialNumber,
                [MarshalAs(UnmanagedType.LPStr)] StringBuilder description, out IntPtr deviceHandle);

            /// <summary>
            /// args1 is read according to flags; OpenBySerialNumber passes a serial number with
            /// FT_OPEN_BY_SERIAL_NUMBER.
            /// </summary>
            [DllImport(LibraryFileName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_OpenEx(string args1, FT_OPEN_EX_FLAGS flags, out IntPtr deviceHandle);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_Close(IntPtr deviceHandle);

            /// <summary>
            /// buffer is a raw address, so the memory must stay valid and in place for the whole
            /// call; Read holds a PinnedHandle across it.
            /// </summary>
            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_Read(IntPtr deviceHandle, IntPtr buffer, uint bytesToRead,
                out uint bytesReturned);

            /// <summary>
            /// Same contract as FT_Read; Write holds a PinnedHandle across the call.
            /// </summary>
            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_Write(IntPtr deviceHandle, IntPtr buffer, uint bytesToWrite,
                out uint bytesWritten);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetBaudRate(IntPtr deviceHandle, uint baudRate);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetDataCharacteristics(IntPtr deviceHandle, byte wordLength,
                byte stopBits, byte parity);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetFlowControl(IntPtr deviceHandle, UInt16 flowControl, byte xOn,
                byte xOff);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetTimeouts(IntPtr deviceHandle, uint readTimeout, uint writeTimeout);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetLatencyTimer(IntPtr deviceHandle, byte latency);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_GetLatencyTimer(IntPtr deviceHandle, out byte latency);

            /// <summary>
            /// The two overloads differ only in how the event is passed: as a SafeHandle, which
            /// SetEventNotification uses, or as a raw IntPtr.
            /// </summary>
            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetEventNotification(IntPtr deviceHandle,
                FT_EVENT_FLAGS eventMask, SafeHandle eventHandle);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetEventNotification(IntPtr deviceHandle,
                FT_EVENT_FLAGS eventMask, IntPtr eventHandle);


            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetBreakOn(IntPtr deviceHandle);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_SetBreakOff(IntPtr deviceHandle);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_Purge(IntPtr deviceHandle, FT_PURGE_FLAGS purgeMask);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_GetModemStatus(IntPtr deviceHandle, out UInt32 modemStatus);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_GetQueueStatus(IntPtr deviceHandle, out UInt32 numBytesAvailable);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_GetStatus(IntPtr deviceHandle, out UInt32 amountInRxQueue,
                out UInt32 amountInTxQueue, out FT_EVENT_FLAGS eventStatus);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_ResetDevice(IntPtr deviceHandle);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_ResetPort(IntPtr deviceHandle);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_CyclePort(IntPtr deviceHandle);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_StopInTask(IntPtr deviceHandle);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_RestartInTask(IntPtr deviceHandle);

            /// <summary>
            /// Three overloads share one entry point and differ in how the first two parameters are
            /// marshalled: count-only with a placeholder pointer, an array of pointers to string
            /// buffers, or an array of int locations. The flags passed must match the overload, as
            /// ListDevicesTest pairs them.
            /// </summary>
            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_ListDevices(out uint numDevs, IntPtr unused, FT_LIST_FLAGS flags);

            /// <summary>
            /// [In][Out] sends the pointer values in and copies the array back. The strings
            /// themselves are written into the unmanaged buffers those pointers address.
            /// </summary>
            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_ListDevices([In][Out][MarshalAs(UnmanagedType.LPArray)] IntPtr[] devSerials, out uint numDevs, FT_LIST_FLAGS flags);

            /// <summary>
            /// Here the library writes each location straight into the int array, which is copied
            /// back after the call.
            /// </summary>
            [DllImport(LibraryFileName, CallingConvention = CallingConvention.StdCall)]
            internal static extern FT_STATUS FT_ListDevices([In][Out][MarshalAs(UnmanagedType.LPArray)] int[] devlocationss, out uint numDevs, FT_LIST_FLAGS flags);
            #endregion
        }

        #endregion

    }
}
