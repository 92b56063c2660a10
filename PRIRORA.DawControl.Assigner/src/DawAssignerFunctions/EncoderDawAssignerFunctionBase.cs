/*
 * Base class for encoder functions shown as a DAW LED ring. Each one both sends to and receives
 * from the DAW. Integer values from the DAW become LED ring display values, and an unlit ring is
 * the default until DAW input arrives.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public class EncoderDawAssignerFunctionBase : DawAssignerFunction
    {
        /// <summary>
        /// A single shared Off value is used as the default for every encoder function.
        /// </summary>
        private static readonly DawLedRingValueEventArgs s_defaultLedValue = DawLedRingValueEventArgs.Off;

        protected EncoderDawAssignerFunctionBase(FunctionId functionId, string[] legends, DawControlMessage dawControlMessage,
            OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null, IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
            : base(functionId, legends, DisplayAs.DawLedRing, dawControlMessage, true, true,
                  outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
        }


        /// <summary>
        /// Supplies the value that the base class pushes on reset, or on a default change before
        /// any DAW input has arrived.
        /// </summary>
        protected override ValueEventArgs GetDefaultValue()
        {
            return s_defaultLedValue;
        }

        /// <summary>
        /// Handles every registered message the same way, since the message type is used only in
        /// the trace.
        /// </summary>
        protected override void ProcessDawInput(DawControlMessage dawControlMessage,
            DawControlValue valueToProcess)
        {
            // Only integer DAW values can drive the ring, and the integer is passed through
            // unchanged as the ring value.
            if (valueToProcess is IntDawControlValue valueToSet)
            {
                SendToDisplays(new DawLedRingValueEventArgs(valueToSet.Value));
                s_trace.TraceEvent(TraceEventType.Verbose,
                    "EncoderDawAssignerFunction \"{0}\" received DAW input {1} for message {2}",
                    Id, valueToProcess, dawControlMessage);
            }
            else
            {
                // Values of any other type are traced as errors, and the displays keep their
                // previous state.
                s_trace.TraceEvent(TraceEventType.Error,
                    $"EncoderDawAssignerFunction.ProcessDawInput \"{Id}\" received input of unsupported type {valueToProcess.GetType()}.");
            }
        }
    }
}
