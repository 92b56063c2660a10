using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A bool function that may belong to an IntercancelSet, where switching one member on switches
    /// the others off.
    /// </summary>
    public abstract class IntercancellingBoolGenericFunction : BoolGenericFunction
    {
        private readonly IntercancelSet m_intercancelSet;

        protected IntercancellingBoolGenericFunction(IntercancelSet intercancelSet, BoolValueEventArgs initValue, bool excludeFromLinking = false)
            :base(initValue,excludeFromLinking)
        {
            m_intercancelSet = intercancelSet;
            if (m_intercancelSet != null)
            {
                m_intercancelSet.AddFunction(this);
            }
        }

        /// <summary>
        /// Slaves following a master with at least one master function, and not suspended, bypass
        /// intercancelling so the master's state is copied as is.
        /// </summary>
        internal override void Modify(ValueEventArgs newDisplayValue)
        {
            // Don't override events which are coming the other way... probably not as accurate as we'd like
            bool actOnEvent;
            if (m_intercancelSet == null)
            {
                actOnEvent = true;
            }
            else
            {
                var newValue = (BoolValueEventArgs)newDisplayValue;
                var masterSlaveGrouping = this.GenericGrouping as MasterSlaveGenericGrouping;
                if (masterSlaveGrouping != null
                    && masterSlaveGrouping.GetMasterFunctions().Count > 0
                    && !masterSlaveGrouping.SuspendAsSlave)
                {
                    actOnEvent = true;
                }
                else
                {
                    // The set decides whether this request goes ahead; a refused request leaves
                    // the current value unchanged.
                    m_intercancelSet.PerformIntercancelling(this, newValue.BoolValue, out actOnEvent);
                }
            }

            if (actOnEvent)
            {
                base.Modify(newDisplayValue);
            }
        }
    }

    /// <summary>
    /// Group of mutually exclusive switch functions; by default the last function on cannot be
    /// switched off, so exactly one stays on.
    /// </summary>
    public class IntercancelSet
    {
        private readonly List<IntercancellingBoolGenericFunction> m_intercancellingFunctions = new List<IntercancellingBoolGenericFunction>();
        private bool m_intercancelInProgress;
        private IntercancellingBoolGenericFunction m_defaultFunction;
        private bool m_switchOffAllowed;

        public IntercancelSet(bool allowSwitchOff = false)
        {
            m_switchOffAllowed = allowSwitchOff;
        }

        public IEnumerable<IntercancellingBoolGenericFunction> IntercancellingFunctions => m_intercancellingFunctions;

        /// <summary>
        /// Initialises the set to allow switching off of all functions at once.
        /// </summary>
        public void AllowSwitchOff()
        {
            m_switchOffAllowed = true;
        }

        public void AddFunction(IntercancellingBoolGenericFunction newFunction)
        {
            m_intercancellingFunctions.Add(newFunction);
        }

        /// <summary>
        /// Setting a default also allows switch-off, because switching off the last function then
        /// switches the default back on.
        /// </summary>
        public void SetDefaultFunction(IntercancellingBoolGenericFunction defaultFunction)
        {
            m_defaultFunction = defaultFunction;
            AllowSwitchOff();
        }

        internal void PerformIntercancelling(IntercancellingBoolGenericFunction invokingFunction, bool requestedState, out bool actOnEvent)
        {
            // Re-entry from the switch-offs below: only switch-off requests pass, so a nested
            // switch-on cannot start another round.
            if (m_intercancelInProgress)
            {
                actOnEvent = !requestedState;
                return;
            }

            m_intercancelInProgress = true;

            if (requestedState)
            {
                // switch on, switch all the other ones off
                foreach (IntercancellingBoolGenericFunction function in m_intercancellingFunctions)
                {
                    if (function != invokingFunction && function.CurrentBoolValue.BoolValue)
                    {
                        // Each SetValue here re-enters PerformIntercancelling with the guard set
                        // and is accepted as an off request.
                        function.SetValue(BoolValueEventArgs.False, true, FunctionNewValueOrigin.Unknown); // switching the other function off
                    }
                }
                actOnEvent = true;
                m_intercancelInProgress = false;
                return ;
            }
                
            // is off-only allowed ?
            if (m_switchOffAllowed && invokingFunction != m_defaultFunction)
            {
                // in order to deal with the default function being set after looping back (e.g. via ExternalInvokePressOffRelease),
                // reset m_intercancelInProgress before the switch-on of the default function
                m_intercancelInProgress = false;

                // is the default function set, and are we the only one on ? then switch the default function on.
                if (m_defaultFunction != null
                    && !m_intercancellingFunctions.Any(curFunction => curFunction != invokingFunction && curFunction.CurrentBoolValue.BoolValue))
                {
                    // switch back the default function
                    m_defaultFunction.SetValue(BoolValueEventArgs.True, true, FunctionNewValueOrigin.Unknown);   // switching the other function on
                }
                actOnEvent = true;
            }
            else
            {
                // Switch-off refused: switch-off is not allowed for this set, or the caller is the
                // default function.
                actOnEvent = false;
                m_intercancelInProgress = false;
            }
        }
    }
}
