/*
 * Calibrates a tile's faders on a background thread started by CalibrateFaders. The thread puts
 * each FaderController into calibration mode and pauses. For every calibration step it then sends
 * the non-cancelled faders to that step's position, waits 750 ms and records a reading from each
 * controller. When touch calibration is required and the device is connected, it queues a
 * touch-calibration message and waits up to 14 s for TouchCalibrationComplete or
 * HandleTileDisconnect to signal. It then ends calibration on each controller and passes the
 * results to the store delegate if the device is still connected. Once calibration is requested,
 * the controller list is fixed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.DeviceManagement
{
    public class TileFaderCalibrator : ICalibratesFaders, IDisposable
    {
        /// <summary>
        /// Set only during the touch-calibration wait, so HandleTileDisconnect signals the event
        /// only then.
        /// </summary>
        private bool m_waitingForTouchCalibration;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(TileFaderCalibrator), SourceLevels.Information);

        /// <summary>
        /// Set by TouchCalibrationComplete or by HandleTileDisconnect. The calibration thread
        /// resets it before sending its request, so an earlier unconsumed signal cannot end the new
        /// wait at once.
        /// </summary>
        private readonly AutoResetEvent m_touchCalibrationCompleteEvent = new AutoResetEvent(false);

        private readonly PriroraDevice m_priroraDevice;

        /// <summary>
        /// Not readonly because SetFaderControllers replaces it with a copy.
        /// </summary>
        private List<FaderController> m_faderControllers;
        
        private readonly bool m_calibrateFaderTouch;

        /// <summary>
        /// Becomes true on the first CalibrateFaders call and is never cleared, so
        /// SetFaderControllers and AddFaderControllers are refused from then on.
        /// </summary>
        private bool m_calibrationEverInvoked;

        private readonly StoreFaderCalibrationDelegate m_storeFaderCalibrationDelegate;


        /// <summary>
        /// True from the start of the calibration thread's work until its finally block, whether
        /// the work ends normally or by exception.
        /// </summary>
        public bool InFaderCalibrationMode { get; private set; }
        
        /// <summary>
        /// Receives the device serial and the calibrated controller list once calibration finishes
        /// on a connected device.
        /// </summary>
        public delegate void StoreFaderCalibrationDelegate(string tileSerial, List<FaderController> faderControllers);

        public TileFaderCalibrator(PriroraDevice priroraDevice, bool touchCalibrationRequired, StoreFaderCalibrationDelegate storeFaderCalibrationDelegate)
        {
            m_priroraDevice = priroraDevice;
            m_faderControllers = new List<FaderController>();
            m_calibrateFaderTouch = touchCalibrationRequired;
            m_storeFaderCalibrationDelegate = storeFaderCalibrationDelegate; 
        }

        public TileFaderCalibrator(PriroraDevice priroraDevice, IReadOnlyList<FaderController> faderControllers, bool touchCalibrationRequired, StoreFaderCalibrationDelegate storeFaderCalibrationDelegate) :
            this(priroraDevice, touchCalibrationRequired, storeFaderCalibrationDelegate)
        {
            AddFaderControllers(faderControllers);
        }

        /// <summary>
        /// Copies the given list, so later changes to the caller's list are not seen.
        /// </summary>
        public void SetFaderControllers(IReadOnlyList<FaderController> faderControllers)
        {
            if (m_calibrationEverInvoked)
            {
                s_trace.TraceEvent(TraceEventType.Error, "SetFaderControllers called after calibration has been invoked. Ignoring request.");
                return;
            }
            
            m_faderControllers = new List<FaderController>(faderControllers);            
        }
        
        public void AddFaderControllers(IReadOnlyList<FaderController> faderControllers)
        {
            if (m_calibrationEverInvoked)
            {
                s_trace.TraceEvent(TraceEventType.Error, "AddFaderControllers called after calibration has been invoked. Ignoring request.");
                return;
            }
            
            m_faderControllers.AddRange(faderControllers);
        }
    
        /// <summary>
        /// Initiates Calibration.  A longer initial pause can be requested, e.g. when the fader is hitting its rested limits. 
        /// </summary>
        public void CalibrateFaders(FaderTouchSensitivityMode faderTouchSensitivityMode = FaderTouchSensitivityMode.LineMode, double faderTouchReleaseDelayMs = 0, bool longInitialPause = false)
        {
            // Set before the count check, so even a call with no controllers, which starts no
            // thread, fixes the list.
            m_calibrationEverInvoked = true;

            s_trace.TraceEvent(TraceEventType.Verbose, "Requesting fader calibration of {0} faders for 0x{1:X4}", m_faderControllers.Count, m_priroraDevice.TileId);

            if (m_faderControllers.Count > 0)
            {
                try
                {
                    // abort if we are still running the last calibration
                    if (m_faderControllers.Exists(p => p.InCalibrationMode))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Still running last calibration.");
                        return;
                    }

                    var thread = new Thread(() => CalibrateThread(faderTouchSensitivityMode, faderTouchReleaseDelayMs, longInitialPause ))
                    {
                        IsBackground = true, Name = "Tile Fader Calibrate Thread"
                    };
                    ThreadManager.Add(thread);
                    thread.Start();
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "CalibrateFaders error: {0}", e.Message);

                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        throw;
                }
            }
        }

        private void CalibrateThread(FaderTouchSensitivityMode faderTouchSenseMode, double faderTouchReleaseDelayMs, bool longInitialPause)
        {
            ThreadManager.Add();

            try
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Starting fader calibration for tile: 0x{0:X4}", m_priroraDevice.TileId);

                InFaderCalibrationMode = true;

                // Get Orion/Delta faders into calibration mode - this is specific to Orion/Delta
                foreach (var faderController in m_faderControllers)
                {
                    faderController.StartCalibration();
                }

                // Pause to give the user chance to stop touching faders
                Thread.Sleep(longInitialPause ? 3000 : 750);

                // This loop runs through each position to be measured, sends the command to 
                // move faders to that position, waits and takes a reading
                for (var step = 0; step < FaderController.NumCalibrationSteps; ++step)
                {
                    // command the next position
                    var allCancelled = true;
                    // Only faders whose calibration has not been cancelled are sent to the step's
                    // position; if none remain, the step loop stops early.
                    foreach (var f in m_faderControllers)
                    {
                        if (!f.CalibrationCancelled)
                        {
                            f.SetPositionFromCalibrationStep(step);
                            allCancelled = false;
                        }
                    }

                    if (allCancelled)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, "Fader calibration for tile: 0x{0:X4} cancelled for all faders", m_priroraDevice.TileId);
                        // Breaking skips the remaining steps but still runs the touch calibration,
                        // EndCalibration and storing below.
                        break;
                    }
                    
                    // Wait for the faders to move
                    Thread.Sleep(750);

                    // then take a reading
                    foreach (var f in m_faderControllers)
                        f.AddCalibrationReading(step);
                }

                // Tempest requires this calibration, whilst Orion / Delta does not.  This only applies to Tempest VMC, as Tempest Mates have no Touch Sensing Faders
                if (m_calibrateFaderTouch && m_priroraDevice.IsConnected)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Starting fader touch calibration for tile: 0x{0:X4}. Sensitivity {1}, Hold Duration {2}", m_priroraDevice.TileId, faderTouchSenseMode, faderTouchReleaseDelayMs);

                    // Clears any signal left from before, such as a TouchCalibrationComplete that
                    // arrived while no wait was running.
                    m_touchCalibrationCompleteEvent.Reset();

                    // Set before the request is queued, so a disconnect during the wait can cut it
                    // short.
                    m_waitingForTouchCalibration = true;
                    StartFaderTouchCalibration(faderTouchSenseMode, faderTouchReleaseDelayMs);

                    // Conservatively wait, to give Tempest plenty of time to complete calibration; 
                    // this stops us from timing out before the action completes!
                    if (m_touchCalibrationCompleteEvent.WaitOne(14000))
                        s_trace.TraceEvent(TraceEventType.Information, 0, "Finished waiting for fader touch calibration to complete for tile: 0x{0:X4}", m_priroraDevice.TileId);
                    else
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "Timed out waiting for fader touch calibration to complete for tile: 0x{0:X4}", m_priroraDevice.TileId);

                    // Reached after a signal or after the 14 s timeout; in both cases calibration
                    // goes on to end normally.
                    m_waitingForTouchCalibration = false;
                }

                // Get Orion/Delta faders out of calibration mode - this is specific to Orion/Delta
                foreach (var faderController in m_faderControllers)
                    faderController.EndCalibration();

                // Results are stored only while the device is still connected, so a disconnect
                // during calibration discards them; a null delegate is skipped.
                if (m_priroraDevice.IsConnected)
                    m_storeFaderCalibrationDelegate?.Invoke(m_priroraDevice.Serial, m_faderControllers);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "CalibrateThread error: {0}", e.Message);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                // Cleared even after an exception, so InFaderCalibrationMode does not stay set.
                InFaderCalibrationMode = false;
            }
        }

        private void StartFaderTouchCalibration(FaderTouchSensitivityMode touchSenseMode = FaderTouchSensitivityMode.LineMode, double faderTouchReleaseDelayMs = 0)
        {
            // Only delays from 0 up to FaderController.MaxFaderTouchReleaseMs are accepted.
            PriroraAssert.Assert(faderTouchReleaseDelayMs >= 0 && faderTouchReleaseDelayMs <= FaderController.MaxFaderTouchReleaseMs, "Invalid touch release delay");

            // Converts the delay into a count of FaderTouchReleaseFactorMs units; the byte cast
            // drops the fraction, so a delay of 2.7 units is sent as 2.
            var faderTouchReleaseDelayFactored = (byte)(faderTouchReleaseDelayMs / FaderController.FaderTouchReleaseFactorMs);

            s_trace.TraceEvent(TraceEventType.Verbose, $"StartFaderTouchCalibration touch sensitivity {touchSenseMode}, {faderTouchReleaseDelayMs}Ms, sending {faderTouchReleaseDelayFactored}");

            var txMsg = TxMessage.Allocate((byte)MessageId.CalibrateFaderTouchSensing);

            // Without this option the message carries no arguments, so sensitivity and release
            // delay are not sent.
            if (Options.Options.SupportsFaderSensitivityCalibration)
            {
                txMsg.AddByte((byte)touchSenseMode);
                txMsg.AddByte(faderTouchReleaseDelayFactored);
            }
            
            txMsg.End();
            
            m_priroraDevice.QueueForSend("StartFaderTouchCalibration", txMsg);
        }

        /// <summary>
        /// Signals the event, which wakes the calibration thread if it is waiting.
        /// </summary>
        void ICalibratesFaders.TouchCalibrationComplete()
        {
            m_touchCalibrationCompleteEvent.Set();
        }

        /// <summary>
        /// Ends the touch-calibration wait early so the thread moves on to EndCalibration; if the
        /// device then reports not connected, the results are not stored.
        /// </summary>
        public void HandleTileDisconnect()
        {
            if (m_waitingForTouchCalibration)
            {
                s_trace.TraceEvent(TraceEventType.Warning, "Tile Disconnect cancelling wait for fader touch calibration for tile 0x{0:X4}", m_priroraDevice.TileId);
                m_touchCalibrationCompleteEvent.Set();
            }
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            // Disposes the event that the calibration thread waits on.
            if (canDisposeManagedResources)
                m_touchCalibrationCompleteEvent.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
