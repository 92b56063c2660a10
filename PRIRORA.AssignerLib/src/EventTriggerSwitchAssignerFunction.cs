/*
 * Trigger switch that runs a parameterless action each time the base class calls TriggerInput. The
 * pressed, released and initial LED statuses and the base colour go straight to
 * TriggerSwitchAssignerFunction.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class EventTriggerSwitchAssignerFunction : TriggerSwitchAssignerFunction
    {
        private readonly Action m_triggerAction;

        /// <summary>
        /// Null LED statuses are passed through unchanged for the base class to interpret.
        /// </summary>
        public EventTriggerSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular,
            int index, IReadOnlyList<string> legends, Action triggerAction, LedStatus? pressedLedStatus = null, LedStatus? releasedLedStatus = null,
            LedStatus? initialLedStatus = null, LedColourType baseColour = LedColourType.Green)
            : this(new FunctionId(name, regularity, regular, index), legends, triggerAction, pressedLedStatus,
                releasedLedStatus, initialLedStatus, baseColour)
        {
        }

        public EventTriggerSwitchAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends,
            Action triggerAction, LedStatus? pressedLedStatus = null, LedStatus? releasedLedStatus = null,
            LedStatus? initialLedStatus = null, LedColourType baseColour = LedColourType.Green)
            : base(functionId, pressedLedStatus, releasedLedStatus, initialLedStatus, baseColour)
        {
            // Unlike the other constructors in these files, legends are passed to AddLegends
            // without a null check.
            AddLegends(legends);

            m_triggerAction = triggerAction;
        }

        protected override void TriggerInput()
        {
            // Runs on the caller's thread, directly inside TriggerInput.
            m_triggerAction();
        }
    }
}
