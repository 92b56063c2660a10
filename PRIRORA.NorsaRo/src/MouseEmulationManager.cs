/*
 * Connects a mouse scroll assigner function to an IManagesMouseEmulator. The single instance
 * builds a MouseScrollAssignerFunction with SendMouseState as its callback. Each scroll input then
 * becomes a mouse state that passes straight through to the emulator on the caller's thread, after
 * a non-null check and a verbose trace.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace PRIRORA.NorsaRo
{
    public class MouseEmulationManager
    {
        #region Construction

        public MouseEmulationManager(IManagesMouseEmulator mouseEmulator)
        {
            PriroraAssert.Assert(s_instance == null,
                "MouseEmulationManager: only a single instance may be created");
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Creating MouseEmulationManager");
            s_instance = this;

            // Assigned before the scroll function is built, because that function's callback
            // forwards to this emulator.
            m_mouseEmulator = mouseEmulator;

            m_mouseScrollAssignerFunction = new MouseScrollAssignerFunction(SendMouseState);
        }

        #endregion

        #region Internal handling

        private void SendMouseState(PriroraDeviceMouseState mouseState)
        {
            // States come from MouseScrollAssignerFunction, which always builds a new one.
            PriroraAssert.Assert(mouseState != null, "MouseEmulationManager: attempting to send null mouse state");

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Sending {mouseState}");
            m_mouseEmulator.SendMouseStateToDevice(mouseState);
        }

        #endregion

        #region Private data

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MouseEmulationManager",
            SourceLevels.Warning);

        private static MouseEmulationManager s_instance = null;
        private readonly IManagesMouseEmulator m_mouseEmulator;
        private readonly MouseScrollAssignerFunction m_mouseScrollAssignerFunction;

        #endregion
    }
}
