/*
 * Implements the received-data event on Unix-like systems by forwarding signal and timed wait
 * through FtdiDriverUnixHelper to the native helper, using an FtdiUnixSafeEventHandle created in
 * the constructor. Each operation first checks IsInvalid, so a failed native creation only
 * produces traced errors instead of exceptions. Failures returned by the helper are traced, never
 * passed to callers, so WaitOne returns the same way whether or not the wait succeeded.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.UtilsLib;


namespace PRIRORA.Communication.Ftdi
{
    /// <summary>
    /// Posix implementation that is used with an intermediary native library.
    /// </summary>
    internal class PosixReceivedDataEvent : DisposableObject, IReceivedDataEvent
    {
        private static readonly SeverityTraceSource s_trace
            = new SeverityTraceSource("PosixReceivedDataEvent", SourceLevels.Information);

        public SafeHandle SafeHandle { get; }


        public PosixReceivedDataEvent()
        {
            SafeHandle = new FtdiUnixSafeEventHandle();
        }

        /// <summary>
        /// Currently does a no-op.
        /// </summary>
        public void Reset()
        {
            // FtdiDriverUnixHelper exposes no reset call, so Reset only traces an invalid handle.
            if (SafeHandle.IsInvalid)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(Reset)} called but {nameof(SafeHandle)} is invalid.");
                return;
            }
        }

        public void SetEvent()
        {
            if (SafeHandle.IsInvalid)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(SetEvent)} called but {nameof(SafeHandle)} is invalid.");
                return;
            }

            // A false result from the native signal is only traced; the caller gets no indication
            // of it.
            var success = FtdiDriverUnixHelper.EventSignal(SafeHandle);
            if (!success)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, 
                    $"Encountered error with call to FtdiDriver.{nameof(FtdiDriverUnixHelper.EventSignal)}.");
            }
        }


        public void WaitOne(int timeoutMs)
        {
            if (SafeHandle.IsInvalid)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(WaitOne)} called but {nameof(SafeHandle)} is invalid.");
                return;
            }

            // timeoutMs can actually be greater than 1000, and when not explicitly taken out
            // in respective seconds and milliseconds fraction the milliseconds portion can
            // exceeds millisecond range at the POSIX level.
            var timeSpan = new TimeSpan(0, 0, 0, 0, timeoutMs);
            // Example: timeoutMs 2500 gives TotalSeconds 2.5, truncated to 2, and Milliseconds
            // 500, so the native wait receives (2, 500); a timeoutMs of -1 yields (0, -1).
            var timeoutSecs = (int)timeSpan.TotalSeconds;
            var success = FtdiDriverUnixHelper.EventTimedWait(SafeHandle, timeoutSecs, timeSpan.Milliseconds);
            if (!success)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, 
                    $"Call to {nameof(FtdiDriverUnixHelper.EventTimedWait)}(eventhandle: {SafeHandle}, timeoutSecs: {timeoutSecs}, timeoutMs: {timeSpan.Milliseconds}) failed.");
            }
        }



        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // On the finalizer path the SafeHandle is left alone, because it is finalized on
                // its own and releases the native event then.
                if (!canDisposeManagedResources)
                {
                    return;
                }

                // Disposing the handle runs FtdiUnixSafeEventHandle.ReleaseHandle, which destroys
                // the native event, provided the handle is valid.
                SafeHandle.Dispose();
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
