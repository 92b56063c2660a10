/*
 * Switch function shown as a function key. Its constructors all funnel into the one taking legends
 * and a two-argument callback. On switch input, that callback receives the function itself along
 * with the args, so it can act on the function, for example through SetEnable. Other input types
 * are ignored.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    public class EventSwitchAssignerFunction : DisableableAssignerFunction
    {
        /// <summary>
        /// Set once in the constructor. It is invoked for every switch input.
        /// </summary>
        private Action<EventSwitchAssignerFunction, SwitchValueEventArgs> InputAction { get; }

        public EventSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            LedStatus status, Action<EventSwitchAssignerFunction, SwitchValueEventArgs> inputAction)
            : this(name, regularity, regular, index, legends: null, inputAction, status)
        {
        }

        /// <summary>
        /// Same as above with the LED initially off.
        /// </summary>
        public EventSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            Action<EventSwitchAssignerFunction, SwitchValueEventArgs> inputAction)
            : this(name, regularity, regular, index, legends: null, inputAction, LedStatus.LedOff)
        {
        }

        /// <summary>
        /// Overload for callbacks that do not need the function instance.
        /// </summary>
        public EventSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            IReadOnlyList<string> legends, Action<SwitchValueEventArgs> inputAction,
            LedStatus? initialStatus = LedStatus.LedOff, LedColourType baseColour = LedColourType.Green)
            : this(name, regularity, regular, index, legends,
                (EventSwitchAssignerFunction _, SwitchValueEventArgs switchArgs) => inputAction(switchArgs),
                initialStatus, baseColour)
        {
        }

        public EventSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            IReadOnlyList<string> legends,
            Action<EventSwitchAssignerFunction, SwitchValueEventArgs> inputAction, LedStatus? initialStatus = LedStatus.LedOff, LedColourType baseColour = LedColourType.Green)
            : base(name, regularity, regular, index, DisplayAs.FunctionKey,
                initialStatus?.ToLedValueEventArgs(),
                InputValidity.Valid, OutputValidity.Valid, DisplayUnits.None, baseColour)
        {
            // Null legends are skipped.
            if (legends != null)
            {
                AddLegends(legends);
            }

            InputAction = inputAction;
        }

        protected override internal void Input(ValueEventArgs e)
        {
            // Only SwitchValueEventArgs reach InputAction. Other input is ignored silently.
            if (e is SwitchValueEventArgs switchArgs)
            {
                InputAction(this, switchArgs);
            }
        }
    }
}
