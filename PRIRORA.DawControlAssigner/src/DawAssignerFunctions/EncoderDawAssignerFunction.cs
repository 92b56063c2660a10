/*
 * Provides encoder functions that both send to and receive from the DAW and drive an LED ring
 * display. The base type shows integer DAW values on the ring and uses Off as its default. The
 * derived type turns delta input from the control into scaled integer steps through a
 * DeltaValueDecoder and sends only non-zero steps to the DAW. It also makes sure the prepare data
 * is of the delta kind before base collation runs.
 */
using System;
using System.Diagnostics;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public class EncoderDawAssignerFunction : EncoderDawAssignerFunctionBase
    {
        /// <summary>
        /// The scaled delta count handed to the decoder as its full-turn figure.
        /// </summary>
        public int NominalFullTurnDelta { get; }
        private const int StandardNominalFullTurnDelta = 400;
        private readonly DeltaValueDecoder m_deltaValueDecoder;

        public EncoderDawAssignerFunction(FunctionId functionId, string[] legends, DawControlMessage dawControlMessage,
                                          OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
                                          IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null, 
                                          double deltaScaleFactor = 1.0)
            : base(functionId, legends, dawControlMessage, outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even value.
            // A factor of 1.5 gives 600, 0.5 gives 200, and 0.99875 gives 399.5, which becomes
            // 400.
            NominalFullTurnDelta = Convert.ToInt32(StandardNominalFullTurnDelta * deltaScaleFactor);
            m_deltaValueDecoder = new DeltaValueDecoder(NominalFullTurnDelta, 4);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is DeltaValueEventArgs deltaValueEventArgs)
            {
                // The decoder receives the whole event args, so any accumulation between calls
                // stays inside m_deltaValueDecoder.
                var scaledDelta = m_deltaValueDecoder.ProcessDeltaValue(deltaValueEventArgs);
                s_trace.TraceEvent(TraceEventType.Verbose, "{0} received encoder input {1}, scaled to {2}", Id, deltaValueEventArgs.DeltaValue, scaledDelta);
                // A zero step produces no DAW message, so small or cancelling deltas send nothing.
                if (scaledDelta != 0)
                {
                    SendToDaw(new IntDawControlValue(scaledDelta));
                }
            }
            else if (e is RealValueEventArgs)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "EncoderDawAssignerFunction.Input received {0} but needs DeltaValueEventArgs", e.GetType());
            }
        }

        protected override void CollatePrepareData()
        {
            // Keeps existing delta prepare data. Replaces anything else, including null, so base
            // collation works on a DeltaPrepareEventArgs.
            if (!(PrepareData is DeltaPrepareEventArgs deltaPrepareData))
            { 
                deltaPrepareData = new DeltaPrepareEventArgs();
                PrepareData = deltaPrepareData;
            }

            base.CollatePrepareData();
        }
    }

    public class EncoderDawAssignerFunctionBase : DawAssignerFunction
    {
        /// <summary>
        /// Both sendsToDaw and receivesFromDaw are fixed to true, so every encoder registers its
        /// primary message for both directions.
        /// </summary>
        protected EncoderDawAssignerFunctionBase(FunctionId functionId, string[] legends, DawControlMessage dawControlMessage, 
                                                 OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
                                                 IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
            : base(functionId, legends, DisplayAs.LedRing, dawControlMessage, true, true, outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
        }

        protected override ValueEventArgs GetDefaultValue()
        {
            return s_defaultLedValue;
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            if (valueToProcess is IntDawControlValue)
            {
                if (valueToProcess is IntDawControlValue intDawInput)
                {
                    // The raw integer from the DAW becomes the ring value without any scaling.
                    SendToDisplays(new DawLedRingValueEventArgs(intDawInput.Value));
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "EncoderDawAssignerFunction \"{0}\" received DAW input {1} for message {2}", Id, valueToProcess, dawControlMessage);
                }
            }
            else
            {
                // Any other value type, such as an enum value, is logged and not shown.
                s_trace.TraceEvent(TraceEventType.Error, 0, "EncoderDawAssignerFunction.ProcessDawInput \"{0}\" received input of unsupported type {1}.", Id,
                                   valueToProcess.GetType());
            }
        }
        /// <summary>
        /// One shared Off instance serves as the default for every encoder function.
        /// </summary>
        private static readonly DawLedRingValueEventArgs s_defaultLedValue = DawLedRingValueEventArgs.Off;
    }
}
