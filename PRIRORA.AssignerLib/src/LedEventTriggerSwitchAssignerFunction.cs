/*
 * Convenience constructors for a trigger switch whose LED statuses are non-nullable. By default
 * the LED is on while pressed and off when released. Both constructors lead to this class's
 * FunctionId-based constructor.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public partial class LedEventTriggerSwitchAssignerFunction : EventTriggerSwitchAssignerFunction
    {
        /// <summary>
        /// Builds a FunctionId from the four identity values and passes everything else on
        /// unchanged.
        /// </summary>
        public LedEventTriggerSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            IReadOnlyList<string> legends, Action triggerAction, LedStatus pressedLedStatus = LedStatus.LedOn, 
            LedStatus releasedLedStatus = LedStatus.LedOff, LedColourType baseColour = LedColourType.Green)
            : this(new FunctionId(name, regularity, regular, index), legends, triggerAction, pressedLedStatus,
                  releasedLedStatus, baseColour)
        {
        }

        /// <summary>
        /// Wraps the single legend in a one-element array. The base colour keeps its default of
        /// Green.
        /// </summary>
        public LedEventTriggerSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            string legend, Action triggerAction, LedStatus pressedLedStatus = LedStatus.LedOn, 
            LedStatus releasedLedStatus = LedStatus.LedOff) 
            : this(name, regularity, regular, index, new [] { legend }, triggerAction, pressedLedStatus,
                releasedLedStatus)
        {
        }
    }
}
