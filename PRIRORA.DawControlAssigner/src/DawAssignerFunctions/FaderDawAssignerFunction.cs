/*
 * Connects a fader control to the DAW in both directions. Real values from the surface go to the
 * DAW as doubles on the fader message. Touch and release go out on a separate touched message.
 * Doubles coming back from the DAW are shown on the displays. CollatePrepareData fills in
 * delayed-value prepare data before the base class completes it.
 */
using System.Diagnostics;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public class FaderDawAssignerFunction : DawAssignerFunction
    {
        private static readonly RealValueEventArgs s_defaultFaderGain = RealValueEventArgs.Zero;

        /// <summary>
        /// A second message, separate from the fader message passed to the base, that carries touch
        /// state to the DAW.
        /// </summary>
        private readonly DawControlMessage m_touchedControlMessage;

        public FaderDawAssignerFunction(FunctionId functionId, string[] legends, DawControlMessage faderControlMessage, DawControlMessage touchedControlMessage,
                                        bool sendsToDaw = true, bool receivesFromDaw = true)
            : base(functionId, legends, DisplayAs.SsmLogFaderArcoids, faderControlMessage, sendsToDaw, receivesFromDaw)
        {
            m_touchedControlMessage = touchedControlMessage;
            // This handler is registered with sendsToDaw true and receivesFromDaw false, whatever
            // flags the constructor was given.
            AddAdditionalMessageHandler(m_touchedControlMessage, sendsToDaw: true, receivesFromDaw: false);
        }

        protected override ValueEventArgs GetDefaultValue()
        {
            return s_defaultFaderGain;
        }

        /// <summary>
        /// Routes input by argument type. Real values, logged as dB, go to the DAW as doubles on
        /// the main message. Touch values go to the touched message. Anything else is logged as an
        /// error and dropped.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
            switch (e)
            {
                case RealValueEventArgs realValueEventArgs:
                    s_trace.TraceEvent(TraceEventType.Verbose,
                        "Received {0} dB, sending to DAW handler", realValueEventArgs.RealValue);
                    SendToDaw(new DoubleDawControlValue(realValueEventArgs.RealValue));
                    break;

                case TouchValueEventArgs touchEventArgs:
                    switch (touchEventArgs.TouchValue)
                    {
                        case TouchEventType.Touch:
                            SendToDaw(m_touchedControlMessage, BoolDawControlValue.True, out _);
                            break;

                        // Release and any other touch value, including unknown ones, are sent as
                        // False, so only an explicit Touch reports True.
                        case TouchEventType.Release:
                        default:
                            SendToDaw(m_touchedControlMessage, BoolDawControlValue.False, out _);
                            break;
                    }

                    break;

                default:
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "FaderDawAssignerFunction.Input received {0} but needs RealValueEventArgs", e.GetType());
                    break;
            }
        }

        /// <summary>
        /// Only double values reach the displays; any other DAW value type is logged and ignored.
        /// </summary>
        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            if (valueToProcess is DoubleDawControlValue doubleValueToProcess)
            {
                SendToDisplays(RealValueEventArgs.GetRealValueEventArgs(doubleValueToProcess.Value));
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "FaderDawAssignerFunction {0} received DAW input {1} for message {2}", Id, valueToProcess, dawControlMessage);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "FaderDawAssignerFunction.ProcessDawInput received input of unsupported type {0}.", valueToProcess.GetType());
            }
        }

        protected override void CollatePrepareData()
        {
            // Prepare data that is already of the delayed-real type is reused. Otherwise a new
            // instance replaces it, so the fields below are always written to the object the base
            // class then sees.
            if (PrepareData is DelayedValueRealPrepareEventArgs prepareData == false)
            {
                prepareData = new DelayedValueRealPrepareEventArgs();
                PrepareData = prepareData;
            }

            // According to measurement.
            prepareData.LikelyValueDelayMs = 120;

            // The travel range and display style are set here, and the base call then completes
            // the shared prepare data.
            prepareData.TravelMin = -10000;
            prepareData.TravelMax = 12;
            prepareData.DisplayAs = DisplayAs.SsmLogFaderArcoids;
            base.CollatePrepareData();
        }
    }
}
