/*
 * An abstract base for momentary switch functions. A switch press or a true bool sends the pressed
 * LED state to displays, when one is set, and then calls TriggerInput. A release or a false bool
 * sends the released LED state. Touch input is dropped quietly and any other input is traced at
 * Verbose. The starting display value is initialLedStatus, else releasedLedStatus, else Off.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// A momentary switch: a press calls TriggerInput and shows the pressed LED state, a release
    /// shows the released LED state. A null LED state leaves the LED as it is for that event.
    /// </summary>
    public abstract class TriggerSwitchAssignerFunction : DisableableAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TriggerSwitchAssignerFunction");

        private readonly LedStatus? m_pressedLedStatus;
        private readonly LedStatus? m_releasedLedStatus;

        protected TriggerSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            LedStatus? pressedLedStatus = null, LedStatus? releasedLedStatus = null, LedStatus? initialLedStatus = null,
            LedColourType baseColour = LedColourType.Green, IReadOnlyList<string> legends = null)
            : this(new FunctionId(name, regularity, regular, index), pressedLedStatus, releasedLedStatus, initialLedStatus, baseColour, legends)
        {
        }

        /// <summary>
        /// For example, with pressed LedOn, released LedOff and no initial state, the function
        /// starts showing LedOff with valid input and output.
        /// </summary>
        protected TriggerSwitchAssignerFunction(FunctionId functionId, LedStatus? pressedLedStatus = null, LedStatus? releasedLedStatus = null,
            LedStatus? initialLedStatus = null, LedColourType baseColour = LedColourType.Green, IReadOnlyList<string> legends = null)
            : base(functionId, DisplayAs.Switch, (initialLedStatus ?? releasedLedStatus ?? LedStatus.Off).ToLedValueEventArgs(),
                InputValidity.Valid, OutputValidity.Valid, DisplayUnits.NoUnits, baseColour)
        {
            m_pressedLedStatus = pressedLedStatus;
            m_releasedLedStatus = releasedLedStatus;
            if (legends != null)
            {
                AddLegends(legends);
            }
        }

        /// <summary>
        /// Called on each press.
        /// </summary>
        protected abstract void TriggerInput();

        protected internal override void Input(ValueEventArgs e)
        {
            // This is null when e is not a SwitchValueEventArgs; both switch comparisons are then
            // false and only the bool test decides.
            var switchValue = (e as SwitchValueEventArgs)?.SwitchValue;
            if (switchValue == SwitchEventType.Press || (e as BoolValueEventArgs)?.BoolValue == true)
            {
                if (m_pressedLedStatus.HasValue)
                {
                    // The LED change is sent before TriggerInput runs, so displays show the press
                    // even if the action throws.
                    SendToDisplays(m_pressedLedStatus.Value.ToLedValueEventArgs());
                }

                TriggerInput();
            }
            else if (switchValue == SwitchEventType.Release || (e as BoolValueEventArgs)?.BoolValue == false)
            {
                if (m_releasedLedStatus.HasValue)
                {
                    SendToDisplays(m_releasedLedStatus.Value.ToLedValueEventArgs());
                }
            }
            else if (!(e is TouchValueEventArgs))
            {
                // Touch events are excluded by the test above. Other unrecognised values,
                // including a null e, reach this trace.
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "{0} ignored input {1}", Id, e);
            }
        }
    }
}
