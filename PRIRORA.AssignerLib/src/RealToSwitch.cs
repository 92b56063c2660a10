/*
 * Represents one value of a real-valued function as a switch. The LED is lit while the real value
 * is within a tolerance of m_realValue. Pressing sends m_realValue, or toggles back to an optional
 * off value, to the real function. RealControl is assigned to the real function: its displays go
 * through RealValueChanged to RealSwitchFunction.SetLedState, and switch input goes through
 * InjectRealValue back out of the control. Every constructor chains to the one taking two
 * FunctionIds.
 */
using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    public class RealToSwitch
    {
        /// <summary>
        /// Default half-width of the match window used by RealValueChanged.
        /// </summary>
        public const double DefaultLedTolerance = 1E-7;

        /// <summary>
        /// Both ids share the real function's regularity, regular and index; only the names differ.
        /// </summary>
        public RealToSwitch(string realFunctionName, AssignerRegularity realFunctionRegularity, int realFunctionRegular, int realFunctionIndex, string switchFunctionName, string[] switchFunctionLegends,
            double realValue, LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null, double ledTolerance = DefaultLedTolerance, LedColourType? switchFunctionBaseColour = null, double? switchOffValue = null, bool displayOnly = false)
            : this(new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex), new FunctionId(switchFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex), switchFunctionLegends, realValue, onLedValue, offLedValue, ledTolerance, switchFunctionBaseColour, switchOffValue, displayOnly)
        {
        }

        public RealToSwitch(string realFunctionName, AssignerRegularity realFunctionRegularity, int realFunctionRegular, int realFunctionIndex, FunctionId switchFunctionId, string[] switchFunctionLegends,
            double realValue, LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null, double ledTolerance = DefaultLedTolerance, LedColourType? switchFunctionBaseColour = null, double? switchOffValue = null, bool displayOnly = false)
            : this(new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex), switchFunctionId, switchFunctionLegends, realValue, onLedValue, offLedValue, ledTolerance, switchFunctionBaseColour, switchOffValue, displayOnly)
        {
        }

        public RealToSwitch(FunctionId realFunctionId, string switchFunctionName, string[] switchFunctionLegends,
            double realValue, LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null, double ledTolerance = DefaultLedTolerance, LedColourType? switchFunctionBaseColour = null, double? switchOffValue = null, bool displayOnly = false)
            : this(realFunctionId, new FunctionId(switchFunctionName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index), switchFunctionLegends, realValue, onLedValue, offLedValue, ledTolerance, switchFunctionBaseColour, switchOffValue, displayOnly)
        {
        }

        public RealToSwitch(FunctionId realFunctionId, FunctionId switchFunctionId, string[] switchFunctionLegends,
            double realValue,  LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null, double ledTolerance = DefaultLedTolerance, LedColourType? switchFunctionBaseColour = null, double? switchOffValue = null, bool displayOnly = false)
        {
            // Null LED values fall back to the standard On and Off states.
            m_onLedValue = onLedValue ?? LedValueEventArgs.On;
            m_offLedValue = offLedValue ?? LedValueEventArgs.Off;

            m_realValue = realValue;
            m_switchOffValue = switchOffValue;

            m_ledTolerance = ledTolerance;

            // When no base colour is given, the switch starts Grey and takes its colour from the
            // real function's prepare data. A given colour is kept.
            PassBaseColourThrough = !switchFunctionBaseColour.HasValue;

            // With displayOnly set, input validity is not forwarded on prepare. As far as this
            // class goes, the switch then stays at the Invalid input validity it is created with.
            DisplayOnly = displayOnly;

            string controlName = switchFunctionId.Name + "RealToSwitchControl";
            // The control is named and placed after the switch function id, not the real function
            // id.
            m_realControl = new RealControl(controlName, switchFunctionId.Regularity, switchFunctionId.Regular, switchFunctionId.Index, this);
            
            m_switchFunction = new RealSwitchFunction(switchFunctionId, switchFunctionLegends, this, switchFunctionBaseColour ?? LedColourType.Grey);
            
            // Assigned last so callbacks find m_switchFunction and the stored values.
            Assigner.TheAssigner.AssignById(m_realControl, realFunctionId);
        }

        /* other methods. */
        private void RealValueChanged(double newValue)
        {
            // Strict comparison. With m_realValue 0.5 and the default 1E-7, 0.50000005 lights the
            // LED and 0.5000002 does not; a tolerance of zero never lights it.
            bool newLedState = Math.Abs(newValue - m_realValue) < m_ledTolerance;

            m_switchFunction.SetLedState(newLedState);
        }

        /// <summary>
        /// The pressing surface's id travels with the value sent to the real function.
        /// </summary>
        void InjectRealValue(double realValue, short originatingSurfaceId)
        {
            var realValueEvent = new RealValueEventArgs(realValue, originatingSurfaceId);
            m_realControl.Send(realValueEvent);
        }

        /* nested classes */
        protected class RealControl : AssignerControl
        {
            /* fields. */
            readonly RealToSwitch m_adaptor;
            /* constructors. */
            public RealControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, RealToSwitch adaptor)
                : base(controlName, controlRegularity, controlRegular, controlIndex)
            {
                m_adaptor = adaptor;
            }
            /* methods. */
            public override void Display(ValueEventArgs e)
            {
                // Displays that are not real values are logged and leave the LED unchanged.
                RealValueEventArgs realValueEventArgs = e as RealValueEventArgs;
                if (realValueEventArgs == null)
                {
                    RealToSwitch.s_trace.TraceEvent(TraceEventType.Error, 0,
                        "RealToSwitch.Control Display() called but ValueEventArgs ({0}) isn't RealValueEventArgs", e.GetType());
                }
                else
                {
                    m_adaptor.RealValueChanged(realValueEventArgs.RealValue);
                }
            }
            public override void Prepare(PrepareEventArgs e)
            {
                // Base colour is forwarded only when none was fixed, and input validity only when
                // not display-only.
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_switchFunction, false, m_adaptor.PassBaseColourThrough, passOnInputValidity: !m_adaptor.DisplayOnly);
            }
        }

        protected class RealSwitchFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;

            /* fields. */
            readonly RealToSwitch m_adaptor;
            /// <summary>
            /// Last LED state sent; PushTouched reads it to decide which way to toggle.
            /// </summary>
            bool m_functionLedstate;
            /* constructors. */
            public RealSwitchFunction(FunctionId functionToCreateId, string[] legends, RealToSwitch adaptor, LedColourType baseColour)
                : base(functionToCreateId, DisplayAs.Switch, null, InputValidity.Invalid, OutputValidity.Invalid, DisplayUnits.Percentage, baseColour, true)
            {
                m_adaptor = adaptor;
                AddLegends(legends);
            }
            /* overridden methods. */
            protected internal override void Input(ValueEventArgs e)
            {
                SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;

                if (switchValueEventArgs == null)
                {
                    RealToSwitch.s_trace.TraceEvent(TraceEventType.Error, 0, "RealToSwitch.Function received invalid input {0}", e);
                    return;
                }

                double? valueToSend = null;

                // IncrementStarted sends the on value, and IncrementContinued sends the off value,
                // which means nothing when no off value is set. PushTouched without an off value
                // always sends the on value; with one it toggles. So with values 1 and 0, a push
                // while lit sends 0 and a push while unlit sends 1. Any other switch value sends
                // nothing.
                switch (switchValueEventArgs.SwitchValue)
                {
                    case SwitchEventType.IncrementStarted:
                        valueToSend = m_adaptor.m_realValue;
                        break;

                    case SwitchEventType.IncrementContinued:
                        valueToSend = m_adaptor.m_switchOffValue;
                        break;

                    case SwitchEventType.PushTouched:
                        if (m_adaptor.m_switchOffValue == null)
                        {
                            valueToSend = m_adaptor.m_realValue;
                        }
                        else
                        {
                            valueToSend = m_functionLedstate ? m_adaptor.m_switchOffValue : m_adaptor.m_realValue;
                        }
                        break;
                }

                if (valueToSend != null)
                {
                    // valueToSend is non-null here, so the cast cannot fail.
                    m_adaptor.InjectRealValue((double) valueToSend, switchValueEventArgs.SurfaceId);
                }
            }
            /* methods. */
            public void SetLedState(bool newLedState)
            {
                // Stored before sending so the next PushTouched sees the state now shown.
                m_functionLedstate = newLedState;
                SendToDisplays(m_functionLedstate ? m_adaptor.m_onLedValue : m_adaptor.m_offLedValue);
            }

        }

        /* fields */
        readonly RealControl m_realControl;
        readonly RealSwitchFunction m_switchFunction;
        readonly double m_realValue;
        /// <summary>
        /// Null disables toggling and makes IncrementContinued send nothing.
        /// </summary>
        readonly double? m_switchOffValue;
        readonly double m_ledTolerance;
        readonly LedValueEventArgs m_onLedValue;
        readonly LedValueEventArgs m_offLedValue;

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealToSwitch");

        /* Properties */
        public AssignerFunction SwitchFunction => m_switchFunction;

        bool PassBaseColourThrough { get; }
        bool DisplayOnly { get; }
    }
}
