/*
 * Runs one background thread that draws tile legends and values, so callers only record the newest
 * pending data for each display and signal the thread. While a display has pending data it sits in
 * a FIFO queue at most once. A new prepare request discards any pending value for that display,
 * and a new value overwrites an older value. On each wake the thread drains the whole queue. It
 * takes a display's legend and value together under the lock, then draws the legend and then the
 * value outside the lock, at raised priority.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DisplayUtils;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    public class TileBitmapValueLegendUpdater : Singleton<TileBitmapValueLegendUpdater>
    {
        private static readonly SeverityTraceSource s_trace = new ThrottledSeverityTraceSource(nameof(TileBitmapValueLegendUpdater), SourceLevels.Information, new MaxCountThrottler(10));

        /// <summary>
        /// The thread idles at this priority and is raised to Normal only while drawing a display.
        /// </summary>
        private const ThreadPriority UpdateDisplayThreadPriority = ThreadPriority.BelowNormal;

        private class LegendUpdateData
        {
            public PrepareEventArgs PrepareData { get; set; }
        }

        private class ValueUpdateData
        {
            public ValueDisplayStringGenerator ValueDisplayStringGenerator { get; set; }
            public ValueEventArgs ValueArgs { get; set; }
            public PrepareEventArgs LastPrepareArgs { get; set; }
            public bool RecentlyMoved { get; set; }
        }

        /// <summary>
        /// Auto-reset, so several Set calls before the thread waits collapse into one wake; the
        /// drain loop makes up for that by emptying the queue each time.
        /// </summary>
        private readonly AutoResetEvent m_updateDisplayControls = new AutoResetEvent(false);
        /// <summary>
        /// Sets the order in which displays are drawn; a display that is already pending is not
        /// added again.
        /// </summary>
        private readonly Queue<IDisplaysLegendOrValue> m_displaysToUpdate = new Queue<IDisplaysLegendOrValue>();
        private readonly Dictionary<IDisplaysLegendOrValue, LegendUpdateData> m_pendingLegendData = new Dictionary<IDisplaysLegendOrValue, LegendUpdateData>();
        private readonly Dictionary<IDisplaysLegendOrValue, ValueUpdateData> m_pendingValueData = new Dictionary<IDisplaysLegendOrValue, ValueUpdateData>();
        /// <summary>
        /// Guards the queue and both dictionaries together, so the membership checks and the
        /// enqueueing stay consistent.
        /// </summary>
        private readonly object m_pendingDataLock = new object();

        public TileBitmapValueLegendUpdater()
        {
            var updateDisplayThread = new Thread(UpdateDisplaysThread)
            {
                IsBackground = true,
                Name = "Tile Bitmap Value and Legend Display Update Thread",
                Priority = UpdateDisplayThreadPriority
            };
            ThreadManager.Add(updateDisplayThread);
            updateDisplayThread.Start();
        }

        public void QueueDisplayPrepareData(IDisplaysLegendOrValue display, PrepareEventArgs prepareData)
        {
            lock (m_pendingDataLock)
            {
                var inQueue = false;

                // Remove any entry in the Pending Value list, which will otherwise take priority.
                if (m_pendingValueData.ContainsKey(display))
                {
                    // Only a queued display can have a pending value, so removing one means the
                    // display is already in the queue.
                    m_pendingValueData.Remove(display);
                    inQueue = true;
                }

                if (!inQueue)
                {
                    // Otherwise, see if we are already in the Legend Queue.
                    inQueue = m_pendingLegendData.ContainsKey(display);
                }

                var legendData = new LegendUpdateData
                {
                    PrepareData = prepareData
                };
                
                // Overwrites any older prepare data: prepare A followed by prepare B leaves only
                // B, which is drawn once.
                m_pendingLegendData[display] = legendData;
                
                if (!inQueue)
                    m_displaysToUpdate.Enqueue(display);
            }
            
            m_updateDisplayControls.Set();
        }

        /// <summary>
        /// If a value is queued after a prepare for the same display, both are kept and the thread
        /// draws the legend and then the value. A second value queued before drawing replaces the
        /// first.
        /// </summary>
        public void QueueDisplayValue(IDisplaysLegendOrValue display, ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs valueArgs, PrepareEventArgs lastPrepareArgs, bool recentlyMoved)
        {
            lock (m_pendingDataLock)
            {
                // Pending data in either dictionary means the display is already in the queue.
                var inQueue = m_pendingLegendData.ContainsKey(display) || m_pendingValueData.ContainsKey(display);

                var updateData = new ValueUpdateData()
                {
                    ValueDisplayStringGenerator = valueDisplayStringGenerator, 
                    ValueArgs = valueArgs,
                    LastPrepareArgs = lastPrepareArgs,
                    RecentlyMoved = recentlyMoved
                };
                m_pendingValueData[display] = updateData;

                if (!inQueue)
                    m_displaysToUpdate.Enqueue(display);
            }

            m_updateDisplayControls.Set();
        }

        private void UpdateDisplaysThread()
        {
            ThreadManager.Add();

            // Shutdown is checked only between waits, so once shutdown has begun the thread leaves
            // after its next wake.
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                try
                {
                    m_updateDisplayControls.WaitOne();

                    // Repeats until a pass finds the queue empty, so entries added while drawing
                    // are handled during the same wake.
                    while (true)
                    {
                        var isQueueEmpty = true;
                        IDisplaysLegendOrValue currentDisplay = null;
                        LegendUpdateData currentLegendData = null;
                        ValueUpdateData currentValueData = null;

                        // Lock while taking values out
                        lock (m_pendingDataLock)
                        {
                            // Legend and value are taken out in one locked step, so a request
                            // arriving after this goes in as a fresh queue entry rather than being
                            // lost.
                            if (m_displaysToUpdate.Count > 0)
                            {
                                isQueueEmpty = false;
                                currentDisplay = m_displaysToUpdate.Dequeue();

                                if (m_pendingLegendData.ContainsKey(currentDisplay))
                                {
                                    currentLegendData = m_pendingLegendData[currentDisplay];
                                    m_pendingLegendData.Remove(currentDisplay);
                                }

                                if (m_pendingValueData.ContainsKey(currentDisplay))
                                {
                                    currentValueData = m_pendingValueData[currentDisplay];
                                    m_pendingValueData.Remove(currentDisplay);
                                }
                            }
                        }

                        // Drawing runs outside the lock, so callers queueing new data are not held
                        // up by display work.
                        if (currentDisplay != null)
                        {
                            try
                            {
                                // A failure to change priority is logged and is rethrown only when
                                // ProcessUtil says unhandled exceptions end the process; otherwise
                                // drawing goes on.
                                Thread.CurrentThread.Priority = ThreadPriority.Normal;
                            }
                            catch (Exception e)
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateDisplaysThread: Failed to set thread priority to Normal: " + e.Message);
                                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                                    throw;
                            }

                            // The legend is drawn before the value, so a value follows the prepare
                            // data that arrived with it.
                            if (currentLegendData != null)
                                currentDisplay.DisplayPrepareData(currentLegendData.PrepareData);

                            if (currentValueData != null)
                                currentDisplay.DisplayValue(currentValueData.ValueDisplayStringGenerator, currentValueData.ValueArgs, currentValueData.LastPrepareArgs, currentValueData.RecentlyMoved);

                            try
                            {
                                Thread.CurrentThread.Priority = UpdateDisplayThreadPriority;
                            }
                            catch (Exception e)
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateDisplaysThread: Failed to reinstate thread priority: " + e.Message);
                                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                                    throw;
                            }
                        }

                        if (isQueueEmpty)
                            break;
                    }
                }
                catch (Exception e)
                {
                    // An exception escaping the drain ends this wake, and ends the thread only if
                    // it is rethrown. Remaining queue entries then wait for the next Set.
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"UpdateDisplaysThread: Got exception: {e}");
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        throw;
                }
            }
        }
    }
}
