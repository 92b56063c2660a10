/*
 * Handles a trigger switch's raw press and release events. Each press lights the displays with the
 * pressed LED state and fires the linked trigger function, and each release shows the released
 * state. AssignerAction always reports the action as ignored and hands back the ungrouped value it
 * was given, so the stored value is never moved. Its output conversion always yields the released
 * LED state, whatever the values passed in.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// The assigner function of a trigger switch: a press triggers the function and shows the
    /// pressed LED state, a release shows the released one. The function's value never changes.
    /// </summary>
    public class TriggerSwitchGenericAssignerFunction : GenericAssignerFunction
    {
        private readonly TriggerSwitchGenericFunction m_triggerSwitchGenericFunction;
        private readonly LedStatus m_pressedLedStatus;
        private readonly LedStatus m_releasedLedStatus;

        /// <summary>
        /// Left at their defaults, pressed shows ON and released shows OFF.
        /// </summary>
        public TriggerSwitchGenericAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, TriggerSwitchGenericFunction genFunc,
            LedStatus pressedLedStatus = LedStatus.ON, LedStatus releasedLedStatus = LedStatus.OFF)
            : base(functionId, DisplayAs.Switch, legends, genFunc, DisplayUnits.NoUnits)
        {
            m_triggerSwitchGenericFunction = genFunc;
            m_pressedLedStatus = pressedLedStatus;
            m_releasedLedStatus = releasedLedStatus;
        }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = true;
            // A raw input that is not a switch event, or is null, gives a null switchValue, which
            // matches neither branch, so nothing is sent or triggered.
            var switchValue = (linkedRawInputVal as SwitchValueEventArgs)?.SwitchValue;
            if (switchValue == SwitchEventType.Press)
            {
                SendToDisplays(m_pressedLedStatus.ToLedValueEventArgs());
                m_triggerSwitchGenericFunction.TriggerInput();
            }
            else if (switchValue == SwitchEventType.Release)
            {
                SendToDisplays(m_releasedLedStatus.ToLedValueEventArgs());
            }

            return currentUngroupedValue;
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            // The inputs are never read, so every output conversion yields the released state.
            return m_releasedLedStatus.ToLedValueEventArgs();
        }
    }
}
