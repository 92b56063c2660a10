/*
 * Keeps a static registry of device detectors and callbacks, and runs one background thread that
 * polls every registered detector and reports what it finds. RegisterDeviceDetector creates an
 * empty device set for the detector's DetectionType and adds the detector to the list;
 * StartDetection then starts the thread. Each pass waits on s_searchWait and asks each detector
 * for its current devices. It closes and forgets devices that vanished, records new ones, and then
 * runs the any-device callbacks and the matching description callbacks for every device in the
 * result, whether known or new. Two locks guard the detector list and the callback tables, and
 * setting s_searchWait cuts a wait short for shutdown or a prompted redetection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ValdaRio
{
    // PriroraDeviceDetector delivers PriroraDevice objects to any registered callback.

    public static class PriroraDeviceDetector
    {
        #region Delegates
        /// <summary>
        /// Receives one detected device; it runs on a thread-pool task while the detection thread
        /// waits for it.
        /// </summary>
        public delegate void HandleDeviceInfoCallback(PriroraDeviceCommunication info);
        #endregion

        #region Private members
        #region SeverityTraceSource
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(PriroraDeviceDetector), SourceLevels.Information);
        #endregion
        #region bool s_resetSearchCount
        /// <summary>
        /// Starts true so the first pass uses search count 0 and searches at once; the detection
        /// thread clears it, after which the count only rises.
        /// </summary>
        private static bool s_resetSearchCount = true;
        #endregion

        #region AutoResetEvent s_searchWait
        /// <summary>
        /// An AutoResetEvent, so one Set releases one wait and rearms; several Sets before the
        /// thread waits collapse into a single early pass.
        /// </summary>
        private static readonly AutoResetEvent s_searchWait = new AutoResetEvent(false);
        #endregion

        #region object s_detectionDelegateLock
        /// <summary>
        /// Guards the detector list. The detection thread holds it for a whole pass, callbacks
        /// included, so RegisterDeviceDetector and DeviceDetectorsRegisteredAndHasLibrary wait
        /// until a pass ends.
        /// </summary>
        private static readonly object s_detectionDelegateLock = new object();
        #endregion

        #region Callbacks
        #region List<IDetectsDevices> s_detectDevicesDelegates
        // List of detection delegates.
        private static readonly List<IDetectsDevices> s_detectDevicesDelegates = new List<IDetectsDevices>();
        #endregion

        #region object s_deviceCallbackLock
        /// <summary>
        /// Held by the detection thread while callbacks run and while it waits on them. A callback
        /// must therefore not call RegisterForAllDeviceInfo or RegisterForDeviceInfo: the callback
        /// would wait on this lock while the pass waits on the callback.
        /// </summary>
        private static readonly object  s_deviceCallbackLock = new Object();
        #endregion

        #region List<HandleDeviceInfoCallback> s_callbacksForAnyDevice
        // List of callbacks which are called for any device
        private static readonly List<HandleDeviceInfoCallback> s_callbacksForAnyDevice = new List<HandleDeviceInfoCallback> ();
        #endregion

        #region Dictionary<string,List<HandleDeviceInfoCallback>> s_callbacksByDeviceDescription
        // list of callbacks indexed by description.
        private static readonly Dictionary<string,List<HandleDeviceInfoCallback>> s_callbacksByDeviceDescription = new Dictionary<string, List<HandleDeviceInfoCallback>>();
        #endregion
        #endregion
        #region Detected devices
        #region Dictionary<string,HashSet<PriroraDeviceCommunication>> s_detectedDeviceCommunicationsByType
        // Record of detected devices.
        private static readonly Dictionary<string,HashSet<PriroraDeviceCommunication>> s_detectedDeviceCommunicationsByType = new Dictionary<string, HashSet<PriroraDeviceCommunication>> ();
        #endregion
        #endregion

        #region Device detection thread
        #region Thread s_deviceDetectionThread
        private static Thread s_deviceDetectionThread;
        #endregion

        #region int s_detectionIntervalMs
        /// <summary>
        /// 30 seconds: the wait between later passes, and the fallback when the command line gives
        /// an interval below -1.
        /// </summary>
        private const int DefaultDetectionIntervalMs = 30 * 1000;
        /// <summary>
        /// Read fresh on every pass without a lock, so a change applies from the next long wait.
        /// </summary>
        private static int s_detectionIntervalMs = DefaultDetectionIntervalMs;
        #endregion
        #endregion
        #endregion


        #region Constructors
        /// <summary>
        /// Runs once before the first use of any member, so hooking shutdown and adding the
        /// terminal commands happen on first access to the class.
        /// </summary>
        static PriroraDeviceDetector()
        {
            LifetimeManagement.OnBeginShutDown += OnBeginShutdown;

            AddTerminalCommands();
        }
        #endregion

        /// <summary>
        /// Adds three commands under the "DeviceDetector" level, which FindOrAddLevel reuses if it
        /// already exists.
        /// </summary>
        private static void AddTerminalCommands()
        {
            CmdLevel deviceDetectorLevel = Singleton<Interp>.Instance.FindOrAddLevel("DeviceDetector", "Device detector diagnostics");

            deviceDetectorLevel.AddCmd(new Cmd("ShowDetected", "Show all detected devices", ShowDetectedDevices) );
            deviceDetectorLevel.AddCmd(new Cmd("SetDetectionInterval", "Sets the interval in milliseconds between performing detections", SetDetectionInterval, new MandatoryArgument("DetectionInterval", "Number of milliseconds to wait between detections.")));
            deviceDetectorLevel.AddCmd(new Cmd("ShowDetectorDiagnostics", "Writes diagnostics related to the device detection", ShowDetectorDiagnostics));
        }

        /// <summary>
        /// Lists devices grouped by DetectionType, each shown through Show with an eight-space
        /// indent.
        /// </summary>
        private static void ShowDetectedDevices()
        {
            Console.WriteLine("Detected Devices:");
            foreach (var deviceCommunicationTypeKvp in s_detectedDeviceCommunicationsByType)
            {
                Console.WriteLine($"    {deviceCommunicationTypeKvp.Key} Detected Devices:");
                foreach (PriroraDeviceCommunication deviceComms in deviceCommunicationTypeKvp.Value)
                {
                    deviceComms.Show("        ");
                }
            }
        }

        /// <summary>
        /// The interval is printed once per registered detector, ahead of that detector's own
        /// diagnostics.
        /// </summary>
        private static void ShowDetectorDiagnostics()
        {
            Console.WriteLine($"Device detector diagnostics:");
            foreach (IDetectsDevices detectsDevices in s_detectDevicesDelegates)
            {
                Console.WriteLine($"{detectsDevices.DetectionType} detector diagnostics:");
                Console.WriteLine($"Search interval: {s_detectionIntervalMs}ms");
                detectsDevices.WriteDiagnosticsDataToCommandLine();
            }
        }

        /// <summary>
        /// There is no range check. From the sixth pass on, this value is the WaitOne timeout: -1
        /// waits until s_searchWait is set, and any other negative makes WaitOne throw
        /// ArgumentOutOfRangeException, so callers should pass -1 or more.
        /// </summary>
        public static void SetDetectionInterval(int detetectionIntervalMs)
        {
            s_trace.TraceEvent(TraceEventType.Information, $"SetDetectionInterval: Updating device detection interval. Was {s_detectionIntervalMs}ms, now {detetectionIntervalMs}ms.");
            s_detectionIntervalMs = detetectionIntervalMs;
        }

        /// <summary>
        /// A non-integer argument leaves the interval unchanged. Values below -1 become 30000, and
        /// -1 passes through, so later passes wait only for PromptRedetection or shutdown.
        /// </summary>
        private static void SetDetectionInterval(UserArgumentValues args)
        {
            if (!args.GetInt32ValueForArgument("DetectionInterval", out int detetectionIntervalMs))
            {
                s_trace.TraceEvent( TraceEventType.Warning,"SetDetectionInterval: You must supply an integer value for the delay in milliseconds.");
                return;
            }

            if (detetectionIntervalMs < -1)
            {
                detetectionIntervalMs = DefaultDetectionIntervalMs;
                s_trace.TraceEvent( TraceEventType.Warning, $"SetDetectionInterval: Received invalid value for milliseconds. Defaulting to {detetectionIntervalMs}ms.");
            }

            SetDetectionInterval(detetectionIntervalMs);
        }

        // Handle termination request
        private static void OnBeginShutdown(object sender, EventArgs e)
        {
            s_searchWait.Set();
        }

        public static void RegisterDeviceDetector(IDetectsDevices deviceDetector)
        {

            // A detector without its library is logged and never added, so no device set is made
            // for its DetectionType.
            if (!deviceDetector.LibraryIsPresent())
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"{deviceDetector.DetectionType} No library detected. Prirora devices will not be discovered.");
                return;
            }

            if (deviceDetector.GetLibraryVersion(out string libraryVersion))
            {
                s_trace.TraceEvent(TraceEventType.Information, $"{deviceDetector.DetectionType} Using library version {libraryVersion}");
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information, $"{deviceDetector.DetectionType} Unable to determine library version");
            }

            // The set is made before the detector joins the list so the thread always finds this
            // entry. Registering a DetectionType again replaces its set and drops any devices
            // recorded for it.
            s_detectedDeviceCommunicationsByType[deviceDetector.DetectionType] = new HashSet<PriroraDeviceCommunication>();
            lock (s_detectionDelegateLock)
            {
                s_detectDevicesDelegates.Add(deviceDetector);
            }
        }

        // start device detection.
        public static void StartDetection()
        {

            // A second call only warns, so the thread is started at most once.
            if (s_deviceDetectionThread != null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, "Detection thread is already running.");
                return;
            }

            lock (s_detectionDelegateLock)
            {
                // An empty list only warns: the thread still starts and picks up detectors
                // registered later, since it reads the list on every pass.
                if (s_detectDevicesDelegates.Count == 0)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "No device detectors registered.");
                }
            }

            // A background thread does not keep the process alive; the thread also stops on its
            // own once shutdown begins.
            s_deviceDetectionThread = new Thread(DeviceDetectionThread) { IsBackground = true, Name = nameof(PriroraDeviceDetector) };
            ThreadManager.Add(s_deviceDetectionThread);

            s_deviceDetectionThread.Start();
        }

        /// <summary>
        /// Returns false when no detector is registered, or when any registered one now reports its
        /// library missing; each detector is asked again rather than relying on the check made at
        /// registration.
        /// </summary>
        public static bool DeviceDetectorsRegisteredAndHasLibrary()
        {
            lock (s_detectionDelegateLock)
            {
                if (s_detectDevicesDelegates.Count == 0)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "No device detectors registered.");
                    return false;
                }

                foreach (IDetectsDevices detectDevicesDelegate in s_detectDevicesDelegates)
                {
                    if (!detectDevicesDelegate.LibraryIsPresent())
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, detectDevicesDelegate.DetectionType + " Detector library wasn't present.");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Cuts the current wait short; the search count is left alone, so the schedule of waits
        /// continues where it was.
        /// </summary>
        public static void PromptRedetection(string reason)
        {

            s_trace.TraceEvent(TraceEventType.Information, $"{reason} prompted Prirora device detector to do a redetection");
            s_searchWait.Set();
        }

        // register for callback on all device info
        public static void RegisterForAllDeviceInfo(HandleDeviceInfoCallback deviceInfoCallback)
        {
            lock (s_deviceCallbackLock)
            {
                // Duplicates are not filtered, so a callback added twice runs twice per device.
                s_callbacksForAnyDevice.Add(deviceInfoCallback);
            }
        }

        // register for callback on specific device info.
        public static void RegisterForDeviceInfo(string deviceDescription, HandleDeviceInfoCallback deviceInfoCallback)
        {
            // The key is later matched exactly against device.Description with the default
            // case-sensitive string comparer.
            PriroraAssert.Assert( !string.IsNullOrEmpty(deviceDescription), "Unable to register for device info without Device Description");

            lock (s_deviceCallbackLock)
            {
                if (!s_callbacksByDeviceDescription.TryGetValue(deviceDescription, out List<HandleDeviceInfoCallback> callbacks))
                {
                    callbacks = new List<HandleDeviceInfoCallback>();
                    s_callbacksByDeviceDescription.Add(deviceDescription, callbacks);
                }

                callbacks.Add(deviceInfoCallback);
            }
        }

        // Do the callbacks in parallel but block until all callbacks have completed so no threads are started until after they've finished with the device info.
        private static void ProcessDeviceCallbacks(PriroraDeviceCommunication priroraDevice, List<HandleDeviceInfoCallback> deviceCallbacks)
        {
            // Starts one task per callback, all given the same device object, then blocks the
            // detection thread until every task ends; an empty list finishes at once.
            List<Task> tasks = new List<Task>();
            foreach (HandleDeviceInfoCallback deviceInfoCallback in deviceCallbacks)
            {
                tasks.Add(Task.Run( () =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName(nameof(PriroraDeviceDetector) + ".ProcessDeviceCallback");
                        deviceInfoCallback(priroraDevice);
                    }
                    catch (Exception ex)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, $"ProcessDeviceCallbacks: Got exception: {ex}");
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            // The rethrow faults the task, so Task.WaitAll below raises an
                            // AggregateException and the error is logged a second time there.
                            throw;
                        }
                    }
                    finally
                    {
                       ThreadManager.ClearDebugName();
                    }
                } ));
            }

            try
            {
                // Failed callbacks are logged and swallowed here, so one failing callback neither
                // stops the others nor ends the pass.
                Task.WaitAll(tasks.ToArray());
            }
            catch (AggregateException ex)
            {
                foreach (Exception innerException in ex.InnerExceptions)
                {
                    s_trace.TraceEvent(TraceEventType.Error, $"Exception processing deviceCallback for {priroraDevice.Identifier}. Exception: {innerException}");
                }
            }
        }

        // the detection thread.
        private static void DeviceDetectionThread()
        {
            ThreadManager.Add((string)null);
            int searchCount = 0;

            s_trace.TraceEvent(TraceEventType.Information, "Prirora devices detection thread started.");
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                if (s_resetSearchCount)
                {
                    s_resetSearchCount = false;
                    searchCount = 0;
                }
                else
                {
                    searchCount++;
                }

                const int searchPeriod0Ms = (0);                // First search is immediate.
                const int searchPeriod1Ms = (5 * 1000);         // Second is after 5 seconds.
                int searchPeriod2Ms = s_detectionIntervalMs;        // Then back off to s_detectionIntervalMs

                // The first pass starts at once with searchCount 0. With the 30000 ms default,
                // passes 1 to 4 wait 5000 ms each and later passes wait the full interval, so
                // detections run at about 0, 5, 10, 15, 20 and then 50 seconds after start.
                int sleepDurationMs;
                if (searchCount == 0)
                {
                    sleepDurationMs = searchPeriod0Ms;
                }
                else if (searchCount < 5)
                {
                    sleepDurationMs = searchPeriod1Ms;
                }
                else
                {
                    sleepDurationMs = searchPeriod2Ms;
                }

                // The result is ignored: an early wake from PromptRedetection still counts as a
                // pass and advances the search count.
                s_searchWait.WaitOne( sleepDurationMs );
                // Checked after the wait so a shutdown Set ends the thread without a further
                // detection pass.
                if (LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                    s_trace.TraceEvent(TraceEventType.Information, "DeviceDetectionThread: notified that the application is shutting down.");
                    break;
                }

                // DetectDevices can default if a serial device is in the I/O list, but not present.
                lock (s_detectionDelegateLock)
                {
                    try
                    {
                        foreach (IDetectsDevices deviceDetector in s_detectDevicesDelegates)
                        {

                            // A detector that fails is skipped for this pass and its recorded
                            // devices stay as they were, so none of them is treated as removed.
                            if (!deviceDetector.DetectDevices(out List<PriroraDeviceCommunication> devices))
                            {
                                s_trace.TraceEvent(TraceEventType.Error, "DeviceDetectionThread: Failed to detect devices");
                                continue;
                            }

                            if (!s_detectedDeviceCommunicationsByType.TryGetValue(deviceDetector.DetectionType, out HashSet<PriroraDeviceCommunication> previouslyDetectedDevices))
                            {
                                PriroraAssert.Fail("No entry found for " + deviceDetector.DetectionType);
                            }

                            // Contains compares by Identifier. ToArray takes a snapshot first
                            // because removing from the HashSet while enumerating it would throw.
                            foreach (PriroraDeviceCommunication missingDevice in previouslyDetectedDevices.Where(n => !devices.Contains(n)).ToArray())
                            {

                                s_trace.TraceEvent(TraceEventType.Information,
                                    "DeviceDetectionThread device removed: " + missingDevice.Identifier + " - " +
                                    missingDevice.Description);

                                // Only an open device is closed before it is forgotten.
                                if (missingDevice.IsOpen)
                                {
                                    missingDevice.CloseDevice();
                                }
                                previouslyDetectedDevices.Remove(missingDevice);
                            }

                            // Add keeps an existing equal element. For a known Identifier, the set
                            // therefore keeps the object from the first detection, while the
                            // callbacks below get the object from this pass's list.
                            foreach (PriroraDeviceCommunication newDevice in devices.Where(n => !previouslyDetectedDevices.Contains(n)).ToArray())
                            {

                                s_trace.TraceEvent(TraceEventType.Information,
                                    "DeviceDetectionThread device connected: " + newDevice.Identifier + " - " +
                                    newDevice.Description);
                                previouslyDetectedDevices.Add(newDevice);
                            }

                            // Callbacks run for every device in this pass's result, not only new
                            // ones, so each present device is reported again on every pass.
                            foreach (PriroraDeviceCommunication device in devices)
                            {
                                if (device == null)
                                {
                                    s_trace.TraceEvent(TraceEventType.Warning,
                                        "DeviceDetectionThread: deviceInfo node was null.");
                                    continue;
                                }

                                s_trace.TraceEvent(TraceEventType.Verbose,"DeviceDetectionThread: Detected device {0} - {1}",
                                    device.Identifier, device.Description);

                                // perform callbacks.
                                lock (s_deviceCallbackLock)
                                {
                                    // The any-device callbacks all finish before the
                                    // description-specific ones start.
                                    ProcessDeviceCallbacks(device, s_callbacksForAnyDevice);

                                    // perform callbacks related to particular device.
                                    if (s_callbacksByDeviceDescription.TryGetValue(device.Description, out List<HandleDeviceInfoCallback> deviceCallbacks))
                                    {
                                        ProcessDeviceCallbacks(device, deviceCallbacks);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception abandons the rest of this pass, including detectors not yet
                        // polled; the loop goes on to the next wait unless the process is set to
                        // terminate.
                        s_trace.TraceEvent(TraceEventType.Error, $"DeviceDetectionThread: Exception: {e}");
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            throw;
                        }
                    }
                }
                
            }
 
            s_trace.TraceEvent(TraceEventType.Information, "Prirora devices detection thread finished.");
        }

        // detect a specific device
        // returns null if not found.
        public static PriroraDeviceCommunication DetectSpecificDevice(string devIdentifier)
        {
            // Polls detectors directly on the caller's thread, without the detector lock and
            // without touching the recorded sets or callbacks. It returns the first match in
            // registration order and skips any detector that reports the Identifier more than
            // once.
            try
            {
                foreach (IDetectsDevices deviceDetector in s_detectDevicesDelegates)
                {
                    if (!deviceDetector.DetectDevices(out List<PriroraDeviceCommunication> devices))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, "DetectSpecificDevice: Failed to detect devices");
                        continue;
                    }

                    if (devices.Count(dev => dev.Identifier == devIdentifier) > 1)
                    {
                        s_trace.TraceEvent(TraceEventType.Error,
                            "DetectSpecificDevice: multiple devices matched serial '" + devIdentifier + "'");
                        continue;
                    }

                    foreach (PriroraDeviceCommunication device in devices)
                    {
                        if (device == null)
                        {
                            s_trace.TraceEvent(TraceEventType.Warning,
                                "DetectSpecificDevice: deviceInfo node was null.");
                            continue;
                        }

                        if (device.Identifier == devIdentifier)
                        {
                            return device;
                        }

                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, $"DetectSpecificDevice: Exception: {e}");
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }

            }

            // Reached when no detector has exactly one matching device, or after a logged
            // exception.
            return null;
        }
    }
}
