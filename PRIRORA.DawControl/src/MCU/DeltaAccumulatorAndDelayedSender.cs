/*
 * Rate-limits integer deltas sent to the DAW on one channel. A delta arriving at least the minimum
 * interval after the last send goes out at once. Otherwise it is held, and later deltas are added
 * to it until a one-shot timer fires and sends the sum. A single lock guards the pending delta and
 * the last-send tick count, which caller threads and the timer thread share, and the send delegate
 * is always invoked outside that lock. Values that are not IntDawControlValue are traced as errors
 * and dropped, and Dispose releases the timer.
 */
namespace PRIRORA.DawControl.MCU
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using Severity;
    using UtilsLib;
    
    internal class DeltaAccumulatorAndDelayedSender :
        IDisposable
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
            nameof(DeltaAccumulatorAndDelayedSender),
            SourceLevels.Warning);
        
        public delegate void SendMessageToDawDelegate(int channel, IntDawControlValue value);
        
        private readonly object m_dataLock = new object();
        private readonly Timer m_delayedSendTimer;
        /// <summary>
        /// Null means nothing is held and the timer is not armed. A value means a delayed send is
        /// scheduled, and new deltas are summed into it.
        /// </summary>
        private int? m_pendingDelta;
        /// <summary>
        /// Environment.TickCount at the last send. It starts at zero, so the first delta goes out
        /// immediately unless the tick count itself is between zero and the interval.
        /// </summary>
        private int m_lastSendTicks;
        private readonly int m_minDeltaSendIntervalMs;
        private readonly SendMessageToDawDelegate m_sendMessageToDaw;
        private readonly int m_channel;

        public DeltaAccumulatorAndDelayedSender(int channel, int minDeltaIntervalMs, SendMessageToDawDelegate sendMessageToDawDelegate)
        {
            this.m_channel = channel;
            this.m_minDeltaSendIntervalMs = minDeltaIntervalMs;
            this.m_sendMessageToDaw = sendMessageToDawDelegate;
            // Created disarmed. It is armed as one-shot only when a delta has to be held.
            this.m_delayedSendTimer = new Timer(this.DelayedSendCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        public void SendNowOrLaterAsRequired(DawControlValue value)
        {
            if (value is IntDawControlValue intVal)
            {
                bool sendNow = false;
                lock (this.m_dataLock)
                {
                    // The unchecked uint subtraction keeps the elapsed time right across the
                    // TickCount wrap. For example, a last send at 2147483600 and now -2147483596
                    // give 100 ms.
                    uint timeSinceSend = unchecked((uint)(Environment.TickCount - this.m_lastSendTicks));

                    if (this.m_pendingDelta.HasValue)
                    {
                        // We already had something pending (but haven't sent it)
                        // so just add this delta to it and add to it
                        this.m_pendingDelta += intVal.Value;

                        s_trace.TraceEvent(
                            TraceEventType.Verbose,
                            "Delayed send required for chan {0}. Adding delta {1} to give accumulated {2}",
                            this.m_channel,
                            intVal.Value,
                            this.m_pendingDelta);
                    }
                    else
                    {
                        // There's nothing pending
                        // so if it's too soon since the last change was sent
                        // then we need to pend this one
                        if (timeSinceSend < this.m_minDeltaSendIntervalMs)
                        {
                            this.m_pendingDelta = intVal.Value;
                            
                            // Schedules the send for exactly one interval after the previous send.
                            // For example, with a 50 ms interval and 20 ms elapsed, the timer
                            // fires in 30 ms. A period of -1 makes it fire once.
                            long dueTime = this.m_minDeltaSendIntervalMs - timeSinceSend;
                            this.m_delayedSendTimer.Change(dueTime, -1);

                            s_trace.TraceEvent(
                                TraceEventType.Verbose,
                                "Delayed send required for chan {0}. Storing delta {1}",
                                this.m_channel,
                                this.m_pendingDelta);
                        }
                        else
                        {
                            // enough time since last change so just send now
                            sendNow = true;
                            // The send time is recorded inside the lock, before the actual send,
                            // so a concurrent call already sees the interval as started.
                            this.m_lastSendTicks = Environment.TickCount;

                            s_trace.TraceEvent(
                                TraceEventType.Verbose,
                                "Delayed send not required for chan {0}, sending {1} inline.",
                                this.m_channel,
                                intVal);
                        }
                    }
                }
                if (sendNow)
                {
                    // Called outside the lock so a slow delegate does not block other callers or
                    // the timer callback.
                    this.m_sendMessageToDaw(this.m_channel, intVal);
                }
            }
            else
            {
                s_trace.TraceEvent(
                    TraceEventType.Error,
                    "DelayedSendIfRequired given invalid value {0} of type {1}",
                    value,
                    value.GetType());
            }
        }

        // Called from a timer event so needs try/catch
        private void DelayedSendCallback(object state) // this is what the Timer callback signature is
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DeltaAccumulatorAndDelayedSenderCallback");

                int? deltaToSend = null;
                lock (this.m_dataLock)
                {
                    if (this.m_pendingDelta.HasValue)
                    {
                        // We have a delta to send
                        if (this.m_pendingDelta != 0)
                        {
                            // The value isn't zero so send it
                            deltaToSend = this.m_pendingDelta.Value;
                            this.m_lastSendTicks = Environment.TickCount;
                        }
                        // Clearing to null ends the held state, so the next delta either sends now
                        // or arms the timer afresh.
                        this.m_pendingDelta = null;
                    }
                    else
                    {
                        // This shouldn't happen so just trace the error and do nothing
                        s_trace.TraceEvent(TraceEventType.Error, "DelayedSendCallback trigged but there's no delta to send");
                    }
                }

                if (deltaToSend.HasValue == true)
                {
                    s_trace.TraceEvent(
                        TraceEventType.Verbose,
                        "Delayed send callback for chan {0} sending {1}.",
                        this.m_channel,
                        deltaToSend.Value);
                    this.m_sendMessageToDaw(this.m_channel, new IntDawControlValue(deltaToSend.Value));
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Unhandled exception in DelayedSendCallback: {0}",
                    e);
                // The exception is rethrown only when the process is configured to terminate on
                // unhandled exceptions; otherwise it is traced and swallowed.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.m_delayedSendTimer.Dispose();
            }
        }
    }
}
