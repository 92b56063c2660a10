/*
 * Links a motorised fader to a DAW gain parameter in both directions and also reports fader
 * touches. Real-valued surface input becomes a double DAW value, and DAW doubles come back as real
 * display values. Touch on and off events are sent on the fader automation touching message as
 * true or false. Prepare data gives faders a fixed travel range and likely delay, and the default
 * display value is a shared zero.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public class FaderDawAssignerFunction : DawAssignerFunction
    {
        public FaderDawAssignerFunction(FunctionId functionId, string[] legends, DawControlMessage dawControlMessage,
            bool sendsToDaw = true, bool receivesFromDaw = true)
            : base(functionId, legends, DisplayAs.Ring, dawControlMessage, sendsToDaw, receivesFromDaw)
        {
            // faders double as touch detectors
            AddAdditionalMessageHandler(DawControlMessage.FaderAutomationTouchingStateOrTaskRun, true, false);
        }


        /// <summary>
        /// One static instance is returned as the default for every fader, so every caller receives
        /// the same object.
        /// </summary>
        private static readonly RealValueEventArgs s_defaultFaderGain = new RealValueEventArgs(0);

        protected override ValueEventArgs GetDefaultValue()
        {
            return s_defaultFaderGain;
        }

        protected override void Input(ValueEventArgs e)
        {
            RealValueEventArgs typedArgs = e as RealValueEventArgs;
            if (typedArgs != null)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, "Received {0} dB, sending to DAW handler", typedArgs.RealValue);
                SendToDaw(new DoubleDawControlValue(typedArgs.RealValue));
                // The early return keeps real values away from the touch check and from the error
                // trace at the end.
                return;
            }
            TouchValueEventArgs touchArgs = e as TouchValueEventArgs;
            if (touchArgs != null)
            {
                switch (touchArgs.TouchValue)
                {
                    case TouchEventType.TouchedOn:
                        // The touch message was registered as sendable but not receivable, so
                        // touch state only flows toward the DAW. The out result is discarded.
                        SendToDaw(DawControlMessage.FaderAutomationTouchingStateOrTaskRun, BoolDawControlValue.True, out _);
                        break;
                    // TouchedOff and any other touch value both send False, so an unexpected touch
                    // value is treated as a release.
                    case TouchEventType.TouchedOff:
                    default:
                        SendToDaw(DawControlMessage.FaderAutomationTouchingStateOrTaskRun, BoolDawControlValue.False, out _);
                        break;
                }
                return;
            }
            // This error is reached only by args that are neither real nor touch args.
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FaderDawAssignerFunction.Input received {0} but needs RealValueEventArgs", e.GetType());
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            DoubleDawControlValue doubleDawControlValue = valueToProcess as DoubleDawControlValue;
            if (doubleDawControlValue != null)
            {
                // Only double values update the displays, and a DAW value of any other type is
                // traced as an error.
                SendToDisplays(new RealValueEventArgs(doubleDawControlValue.Value));
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "FaderDawAssignerFunction {0} received DAW input {1} for message {2}", Id, valueToProcess, dawControlMessage);
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FaderDawAssignerFunction.ProcessDawInput received input of unsupported type {0}.", valueToProcess.GetType());
            }
        }

        protected override void CollatePrepareData()
        {
            DelayedValueRealPrepareEventArgs typedData = PrepareData as DelayedValueRealPrepareEventArgs;
            if (typedData == null)
            {
                typedData = new DelayedValueRealPrepareEventArgs();
                PrepareData = typedData;
            }
            // Defaults for faders - should override for different scenarios like meter faders etc
            typedData.LikelyValueDelayMs = 120;
            // These values are assigned on every call and overwrite anything a reused PrepareData
            // object held.
            typedData.TravelMin = -10000;
            typedData.TravelMax = 12;
            typedData.DisplayAs = DisplayAs.Ring;
            base.CollatePrepareData();
        }
    }
}
