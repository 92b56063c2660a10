/*
 * Chooses the received-data event implementation for the running platform: an
 * AutoResetEvent-backed event on Windows, the native-helper event on Unix variants. initialState
 * reaches only the Windows event.
 */
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.TalbeVik;


namespace PRIRORA.Communication.Ftdi
{
    public static class ReceivedDataEventFactory
    {
        private static readonly SeverityTraceSource s_trace
            = new SeverityTraceSource(nameof(ReceivedDataEventFactory));


        public static IReceivedDataEvent BuildReceivedDataEvent(bool initialState)
        {
            if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
            {
                return new WindowsReceivedDataEvent(initialState);
            }

            if (ProcessUtil.SoftwarePlatform.IsUnixVariant())
            {
                return new PosixReceivedDataEvent();
            }

            s_trace.TraceEvent(
                eventType: TraceEventType.Error,
                id: 0,
                $"{nameof(BuildReceivedDataEvent)} is unsupported on {ProcessUtil.SoftwarePlatform} operating system.");
            
            // On any other platform the failure is only traced, so callers must handle a null
            // result.
            return null;
        }
    }
}
