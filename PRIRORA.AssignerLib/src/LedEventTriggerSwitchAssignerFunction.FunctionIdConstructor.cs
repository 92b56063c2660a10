/*
 * Takes a FunctionId, legends and the action to run. releasedLedStatus fills two consecutive base
 * arguments. The defaults are LED on when pressed, off when released, and a green base colour.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public partial class LedEventTriggerSwitchAssignerFunction
    {
        public LedEventTriggerSwitchAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, Action triggerAction,
            LedStatus pressedLedStatus = LedStatus.LedOn, LedStatus releasedLedStatus = LedStatus.LedOff, LedColourType baseColour = LedColourType.Green)
            : base(functionId, legends, triggerAction, pressedLedStatus, releasedLedStatus, releasedLedStatus, baseColour)
        {
        }
    }
}
