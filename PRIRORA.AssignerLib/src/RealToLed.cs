/*
 * Shows a real-valued function as an LED state on a switch-style function. RealControl is assigned
 * to the real function. Each real display calls RealValueChanged, which picks a state from the
 * threshold table and sends it through RealLedFunction.SetLedState. Prepare data from the real
 * function is forwarded to the LED function, whose Input is empty, so presses on it do nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    public class RealToLed
    {
        /// <summary>
        /// Listens on the real function and turns its displays into LED updates.
        /// </summary>
        protected class RealControl : AssignerControl
        {
            /* fields. */
            readonly RealToLed m_adaptor;
            /* constructors. */
            public RealControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, RealToLed adaptor)
                : base(controlName, controlRegularity, controlRegular, controlIndex)
            {
                m_adaptor = adaptor;
            }
            /* methods. */
            public override void Display(ValueEventArgs e)
            {
                // Displays that are not real values are logged and leave the LED as it was.
                RealValueEventArgs realValueEventArgs = e as RealValueEventArgs;
                if (realValueEventArgs == null)
                {
                    RealToLed.s_trace.TraceEvent(TraceEventType.Error, 0,
                        "RealToLed.Control Display() called but ValueEventArgs ({0}) isn't RealValueEventArgs", e.GetType());
                }
                else
                {
                    m_adaptor.RealValueChanged(realValueEventArgs.RealValue);
                }
            }
            public override void Prepare(PrepareEventArgs e)
            {
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_ledFunction, false, true, true, true);
            }
            /* (other) methods. */
            public void SetRealValue(double newValue)
            {
                Send(RealValueEventArgs.GetRealValueEventArgs(newValue));
            }
        }

        /// <summary>
        /// Output-only function: Input is empty, so switch presses from surfaces are dropped.
        /// </summary>
        protected class RealLedFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;

            /* fields. */
            readonly RealToLed m_adaptor;
            /* constructors. */
            public RealLedFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity,
                int functionToCreateRegular, int functionToCreateIndex, IReadOnlyList<string> legends, RealToLed adaptor)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular,
                functionToCreateIndex, DisplayAs.Switch, null, InputValidity.Invalid, OutputValidity.AreAValid,
                DisplayUnits.Percentage, LedColourType.Grey, true)
            {
                m_adaptor = adaptor;
                AddLegends(legends);
            }
            /* overridden methods. */
            protected internal override void Input(ValueEventArgs e)
            {
            }
            /* methods. */
            public void SetLedState(LedValueEventArgs newLedState)
            {
                SendToDisplays(newLedState);
            }
        }

        /* fields. */
        readonly RealControl m_realControl;
        readonly RealLedFunction m_ledFunction;
        /// <summary>
        /// Keyed by lower threshold. SortedDictionary keeps keys ascending, which RealValueChanged
        /// relies on to find the highest threshold reached.
        /// </summary>
        readonly SortedDictionary<double, LedValueEventArgs> m_ledStates;
        readonly LedValueEventArgs m_defaultLedState;
        /* constructors. */
        public RealToLed(FunctionId realFunctionId, string ledFunctionName, IReadOnlyList<string> ledFunctionLegends, SortedDictionary<double, LedValueEventArgs> ledStates, LedValueEventArgs defaultLedState)
        {
            Assigner assigner = Assigner.TheAssigner;

            m_ledStates = ledStates;
            m_defaultLedState = defaultLedState;

            string controlName = ledFunctionName + "RealToLedControl";
            m_realControl = new RealControl(controlName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, this);

            // The LED function takes ledFunctionName but the real function's regularity, regular
            // and index, as the control does.
            m_ledFunction = new RealLedFunction(ledFunctionName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, ledFunctionLegends, this);

            // Assigned last so the control's callbacks find m_ledFunction and the threshold table
            // in place.
            assigner.AssignById(m_realControl, realFunctionId);
        }

        public RealToLed(string realFunctionName, AssignerRegularity realFunctionRegularity, int realFunctionRegular, int realFunctionIndex, string ledFunctionName, IReadOnlyList<string> ledFunctionLegends, SortedDictionary<double, LedValueEventArgs> ledStates, LedValueEventArgs defaultLedState)
            : this(new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex), ledFunctionName, ledFunctionLegends, ledStates, defaultLedState)
        {
        }

        /* other methods. */
        protected void RealValueChanged(double newValue)
        {
            // Takes the state of the highest threshold at or below the value. With thresholds 0,
            // 0.5 and 0.9, a value of 0.7 picks the 0.5 entry. A value of -1 matches none, and
            // LastOrDefault then yields a default pair whose Value is null.
            LedValueEventArgs newLedState = m_ledStates.LastOrDefault(curThreshold => newValue >= curThreshold.Key).Value;

            // A null state, from no match or from a null entry in the table, falls back to
            // defaultLedState.
            if (newLedState == null)
            {
                newLedState = m_defaultLedState;
            }

            m_ledFunction.SetLedState(newLedState);
        }
        /* fields. */

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealToLed");
        /* properties. */
        public AssignerFunction LedFunction => m_ledFunction;
    }
}
