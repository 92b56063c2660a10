/*
 * An encoder function that turns scroll steps into integer deltas sent to the DAW. Each step is
 * worth four times the scale factor, and a zero delta is not sent. Real values are logged as
 * errors, while any other input type is ignored without a trace. CollatePrepareData makes sure the
 * prepare data is of the scroll type before the base class fills in the rest.
 */
using System.Diagnostics;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public class SteppedEncoderDawAssignerFunction : EncoderDawAssignerFunctionBase
    {
        private readonly int m_deltaPerScrollStep;

        public SteppedEncoderDawAssignerFunction
        (
            FunctionId functionId,
            string[] legends,
            DawControlMessage dawControlMessage,
            OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
            IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null,
            int deltaScaleFactor = 1
        ) : base(functionId, legends, dawControlMessage, outgoingMessagePortBehaviour,
                     incomingMessagePortBehaviour)
        {
            // Example: a scale factor of 2 gives 8 per step, so a scroll value of -3 gives a delta
            // of -24.
            m_deltaPerScrollStep = 4 * deltaScaleFactor;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is ScrollValueEventArgs scrollValueEventArgs)
            {
                s_trace.TraceEvent(TraceEventType.Verbose,
                    "{0} received scroll encoder input {1}", Id,
                    scrollValueEventArgs.ScrollValue);
                var delta = m_deltaPerScrollStep * scrollValueEventArgs.ScrollValue;

                // Skips a zero delta, which either a scroll value of 0 or a scale factor of 0
                // produces.
                if (delta != 0)
                {
                    SendToDaw(new IntDawControlValue(delta));
                }
            }
            else if (e is RealValueEventArgs)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "SteppedEncoderDawAssignerFunction.Input received {0} but needs ScrollValueEventArgs", e.GetType());
            }
        }

        protected override void CollatePrepareData()
        {
            // Scroll prepare data that already exists is kept; any other type is replaced by a new
            // instance.
            if (PrepareData is ScrollPrepareEventArgs prepareData == false)
            {
                prepareData = new ScrollPrepareEventArgs();
                PrepareData = prepareData;
            }

            base.CollatePrepareData();
        }
    }
}
