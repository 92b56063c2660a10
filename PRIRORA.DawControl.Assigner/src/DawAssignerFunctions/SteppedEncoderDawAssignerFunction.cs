/*
 * Turns scroll encoder steps into signed integer deltas sent to the DAW. Each step is worth 4
 * times deltaScaleFactor. Zero deltas are not sent, and real-valued input is traced as an error.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public class SteppedEncoderDawAssignerFunction : EncoderDawAssignerFunctionBase
    {
        public SteppedEncoderDawAssignerFunction(FunctionId functionId, string[] legends, DawControlMessage dawControlMessage,
            OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
            IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null, int deltaScaleFactor = 1)
            : base(functionId, legends, dawControlMessage, outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
            // Example: a deltaScaleFactor of 2 makes each step worth 8, so a scroll of -3 sends
            // -24.
            m_deltaPerScrollStep = 4 * deltaScaleFactor;
        }

        protected override void Input(ValueEventArgs e)
        {
            if (e is ScrollValueEventArgs scrollArgs)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "{0} received scroll encoder input {1}", Id, scrollArgs.ScrollValue);
                int deltaSignal = m_deltaPerScrollStep * scrollArgs.ScrollValue;
                // A zero scroll value, or a zero scale factor, sends nothing.
                if (deltaSignal != 0)
                {
                    SendToDaw(new IntDawControlValue(deltaSignal));
                }
            }
            else if (e is RealValueEventArgs)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SteppedEncoderDawAssignerFunction.Input received {0} but needs ScrollValueEventArgs", e.GetType());
            }
        }

        protected override void CollatePrepareData()
        {
            // Ensures the prepare data is scroll-typed before the base fills in its shared fields.
            ScrollPrepareEventArgs typedData = PrepareData as ScrollPrepareEventArgs;
            if (typedData == null)
            {
                typedData = new ScrollPrepareEventArgs();
                PrepareData = typedData;
            }
            base.CollatePrepareData();
        }

        private readonly int m_deltaPerScrollStep;
    }
}
