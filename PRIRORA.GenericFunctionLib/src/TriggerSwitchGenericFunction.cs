/*
 * A momentary switch function: it starts at SwitchValueEventArgs.NotSet, carries no storage and no
 * grouping, and its assigner function is a TriggerSwitchGenericAssignerFunction given the LED
 * statuses for pressed and released, ON and OFF by default. Subclasses supply the abstract
 * TriggerInput; the LedEvent specialisation turns it into a call of an Action supplied at
 * construction, so a press can run arbitrary code without keeping any switch state.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.GenericFunctionLib.GenericStorageLib;

namespace PRIRORA.GenericFunctionLib
{
    public abstract class TriggerSwitchGenericFunction : GenericFunction
    {
        protected TriggerSwitchGenericFunction(
            FunctionId functionId,
            IReadOnlyList<string> legends,
            LedStatus pressedLedStatus = LedStatus.ON,
            LedStatus releasedLedStatus = LedStatus.OFF)
            : base(SwitchValueEventArgs.NotSet, false)
        {
            // NoGenericStorage and NoGenericGrouping mean trigger values are never stored,
            // recalled or grouped with other functions.
            SetFunctions(
                new TriggerSwitchGenericAssignerFunction(functionId, legends, this, pressedLedStatus, releasedLedStatus),
                new NoGenericStorage(this),
                new NoGenericGrouping(this));
        }

        protected TriggerSwitchGenericFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            IReadOnlyList<string> legends,
            LedStatus pressedLedStatus = LedStatus.ON,
            LedStatus releasedLedStatus = LedStatus.OFF)
            : this(new FunctionId(name, regularity, regular, index), legends, pressedLedStatus, releasedLedStatus)
        { }

        /// <summary>
        /// Subclasses put the press action here; protected internal lets code in this library call
        /// it.
        /// </summary>
        protected internal abstract void TriggerInput();

        /// <summary>
        /// The as cast gives null rather than throwing if the assigner function is of another type.
        /// </summary>
        public TriggerSwitchGenericAssignerFunction TriggerSwitchGenericAssignerFunction => GenericAssignerFunction as TriggerSwitchGenericAssignerFunction;

        /// <summary>
        /// Sealed so subclasses cannot add hardware updates; the trigger's value always reverts to
        /// its original value.
        /// </summary>
        protected sealed override void UpdateHardware()
        {
            // Nothing to do since we're always reverting back to the original value.
        }
    }

    namespace Specialisations
    {
        public class LedEventTriggerSwitchGenericFunction : TriggerSwitchGenericFunction
        {
            /// <summary>
            /// Set once in the constructor and called on every trigger.
            /// </summary>
            private readonly Action m_triggerAction;

            public LedEventTriggerSwitchGenericFunction(
                string name,
                AssignerRegularity regularity,
                int regular,
                int index,
                IReadOnlyList<string> legends,
                Action triggerAction,
                LedStatus pressedLedStatus = LedStatus.ON,
                LedStatus releasedLedStatus = LedStatus.OFF)
                : this(new FunctionId(name, regularity, regular, index), legends, triggerAction, pressedLedStatus, releasedLedStatus)
            { }

            public LedEventTriggerSwitchGenericFunction(
                FunctionId functionId,
                IReadOnlyList<string> legends,
                Action triggerAction,
                LedStatus pressedLedStatus = LedStatus.ON,
                LedStatus releasedLedStatus = LedStatus.OFF)
                : base(functionId, legends, pressedLedStatus, releasedLedStatus)
            {
                m_triggerAction = triggerAction;
            }

            /// <summary>
            /// Sealed: further subclasses change behaviour only through the action passed in.
            /// </summary>
            protected internal sealed override void TriggerInput()
            {
                // Called with no null check, so triggerAction must be non-null; any exception it
                // throws propagates to the caller of TriggerInput.
                m_triggerAction.Invoke();
            }
        }
    }
}
