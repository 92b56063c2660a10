using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public class EncoderDawAssignerFunction : EncoderDawAssignerFunctionBase
    {
        private readonly DeltaValueDecoder m_deltaValueDecoder;

        /// <summary>
        /// The DAW function will respond in different ways to transmitted encoder delta 
        /// values. Typically, this is referred to in abstract as the number of encoder 
        /// "units", which can then be converted into a change in a particular parameter.
        ///
        /// This value exposes the nominal number of delta units reported by the encoder
        /// for one full turn of the encoder knob.
        /// </summary>
        public int NominalFullTurnDelta { get; }

        /// <summary>
        /// Full-turn delta before scaling. For example, a deltaScaleFactor of 0.5 gives 200 units
        /// per turn, with Convert.ToInt32 rounding to the nearest even number on ties.
        /// </summary>
        private const int StandardNominalFullTurnDelta = 400;

        public EncoderDawAssignerFunction(FunctionId functionId, string[] legends, 
                DawControlMessage dawControlMessage,
                OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null, 
                IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null,
                double deltaScaleFactor = 1.0)
            : base(functionId, legends, dawControlMessage, outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
            NominalFullTurnDelta = Convert.ToInt32(StandardNominalFullTurnDelta * deltaScaleFactor);
            m_deltaValueDecoder = new DeltaValueDecoder(NominalFullTurnDelta, 4);
        }

        protected override void Input(ValueEventArgs e)
        {
            if (e is DeltaValueEventArgs deltaValueEventArgs)
            {
                int scaledDeltaValue = m_deltaValueDecoder.ProcessDeltaValue(deltaValueEventArgs);
                s_trace.TraceEvent(TraceEventType.Verbose,"{0} received encoder input {1}, scaled to {2}",
                    Id, deltaValueEventArgs.DeltaValue, scaledDeltaValue);

                // Turns that scale to zero units are dropped, so small movements send no message.
                if (scaledDeltaValue != 0)
                {
                    SendToDaw(new IntDawControlValue(scaledDeltaValue));
                }
            }
            else if (e is RealValueEventArgs)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    "EncoderDawAssignerFunction.Input received {0} but needs DeltaValueEventArgs", e.GetType());
            }
        }

        /// <summary>
        /// Ensures the prepare data is a delta type before the base class collates it.
        /// </summary>
        protected override void CollatePrepareData()
        {
            if (!(PrepareData is DeltaPrepareEventArgs))
            {
                PrepareData = new DeltaPrepareEventArgs();
            }

            base.CollatePrepareData();
        }
    }
}
