/*
 * Puts a function in front of an existing switch function and inverts it: Up and Down swap on
 * their way to the original, and LED status Off and LampFlash swap on their way back. A private
 * control is assigned to the original; the wrapper function's input goes out through it, and LED
 * displays and prepare data come back through it. The control keeps the last prepare data it
 * received. While that data marks output as invalid, the wrapper shows a steady LED On instead of
 * an inverted value. With outputAlwaysValid set, an invalid output from the original immediately
 * produces that On display.
 */
using System;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class InvertSwitch
    {
        protected class InvertSwitchControl : AssignerControl
        {
            protected InvertSwitch m_adaptor;
            private PrepareEventArgs m_lastPrepareData;
            /// <summary>
            /// True only once prepare data has arrived and marks output as valid; the field is read
            /// once so that both checks see the same object.
            /// </summary>
            public bool DisplayDataValid
            {
                get
                {
                    var lastPrepareData = m_lastPrepareData;
                    return (lastPrepareData != null) && (lastPrepareData.OutputValid == OutputValidity.Valid);
                }
            }

            public InvertSwitchControl(string name, AssignerRegularity regularity, int regular, int index, InvertSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                var traced = e as LedValueEventArgs;
                // Only LED values can be inverted; other display types are traced as errors and
                // dropped.
                if (traced == null)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "InvertSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                    return;
                }
                m_adaptor.ControlDisplayValueChanged(traced);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Stored first, so that the ControlDisplayValueChanged(null) call below sees this
                // data through DisplayDataValid.
                m_lastPrepareData = e;
                // The fourth argument is the negation of outputAlwaysValid; legends are passed
                // only when none were supplied to the adaptor.
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_switchFunction, m_adaptor.PassLegendsThrough, true, !m_adaptor.m_outputAlwaysValid, true);
                // The null argument is not read: output is not Valid here, so DisplayDataValid is
                // false and ControlDisplayValueChanged takes its On branch.
                if(m_adaptor.m_outputAlwaysValid && e.OutputValid != OutputValidity.Valid)
                {
                    m_adaptor.ControlDisplayValueChanged(null);
                }
            }
        }

        protected class InvertSwitchFunction : AssignerFunction
        {
            public const int ShortLegendLength = 4;
            protected InvertSwitch m_adaptor;
            
            public InvertSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, InvertSwitch adaptor, IReadOnlyList<string> legends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, PRIRORA.NetworkTypes.DisplayAs.Legend, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Unknown, LedColourType.NoColour, true)
            {
                m_adaptor = adaptor;
                AddLegends(legends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                // Only Up and Down are swapped; every other value, whether a switch value or not,
                // is forwarded unchanged.
                ValueEventArgs valueToInvert = e;
                var switchValueEventArgs = e as SwitchValueEventArgs;
                if (switchValueEventArgs != null)
                {
                    if (switchValueEventArgs.SwitchValue == SwitchEventType.Up)
                    {
                        // Builds a new value carrying the same SurfaceId instead of altering the
                        // incoming one.
                        valueToInvert = new SwitchValueEventArgs(SwitchEventType.Down, switchValueEventArgs.SurfaceId);
                    }
                    else if (switchValueEventArgs.SwitchValue == SwitchEventType.Down)
                    {
                        valueToInvert = new SwitchValueEventArgs(SwitchEventType.Up, switchValueEventArgs.SurfaceId);
                    }
                }
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", valueToInvert);
                m_adaptor.m_switchControl.Send( valueToInvert );
            }
        }
       
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("InvertSwitch");
        
        private static readonly string[] s_defaultLegends = new[] { "----" };

        private readonly InvertSwitchControl m_switchControl;

        private readonly InvertSwitchFunction m_switchFunction;

        public bool PassLegendsThrough { get { return m_passLegendsThrough; } }
        private readonly bool m_passLegendsThrough;
        private readonly bool m_outputAlwaysValid;

        public AssignerFunction InvertedAssignerFunction
        {
            get { return m_switchFunction; }
        }

        public FunctionId InvertedFunctionId
        {
            get { return m_switchFunction.Id; }
        }

        public InvertSwitch( FunctionId originalFunctionId, string invertSwitchFunctionName, IReadOnlyList<string> invertSwitchFunctionLegends = null, bool outputAlwaysValid = false )
        {
            var assigner = Assigner.TheAssigner;
            m_outputAlwaysValid = outputAlwaysValid;
            m_passLegendsThrough = (invertSwitchFunctionLegends == null);
            var legends = invertSwitchFunctionLegends ?? s_defaultLegends;

            var invertSwitchControlName = invertSwitchFunctionName + "InvertSwitchControl";
            m_switchControl = new InvertSwitchControl(invertSwitchControlName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this);
            m_switchFunction = new InvertSwitchFunction(invertSwitchFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this, legends);
            assigner.AssignById(m_switchControl, originalFunctionId);
        }

        /// <summary>
        /// This overload defaults outputAlwaysValid to true, whereas the FunctionId overload
        /// defaults it to false.
        /// </summary>
        public InvertSwitch(String originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex, string invertSwitchFunctionName, IReadOnlyList<string> invertSwitchFunctionLegends = null, bool outputAlwaysValid = true)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), invertSwitchFunctionName, invertSwitchFunctionLegends, outputAlwaysValid)
        {
            m_outputAlwaysValid = outputAlwaysValid;
        }

        /// <summary>
        /// Example: Off becomes LampFlash, LampFlash becomes Off, and any other status, such as On,
        /// is passed on unchanged; custom display strings and both colours are kept.
        /// </summary>
        protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            LedValueEventArgs output;
            if (m_switchControl.DisplayDataValid)
            {
                LedStatus? revisedLedStatus = null;
                if (ledValueEventArgs.LedStatus == LedStatus.Off)
                {
                    revisedLedStatus = LedStatus.LampFlash;
                }
                else if (ledValueEventArgs.LedStatus == LedStatus.LampFlash)
                {
                    revisedLedStatus = LedStatus.Off;
                }
                if (revisedLedStatus != null)
                {
                    var customStringValue = ledValueEventArgs as CustomStringLedValueEventArgs;
                    if (customStringValue != null)
                        output = new CustomStringLedValueEventArgs((LedStatus) revisedLedStatus,
                            customStringValue.DisplayString, ledValueEventArgs.MainColour, ledValueEventArgs.AltColour);
                    else
                        output = LedValueEventArgs.Create((LedStatus)revisedLedStatus, ledValueEventArgs.MainColour, ledValueEventArgs.AltColour);
                }
                else
                {
                    output = ledValueEventArgs;
                }
            }
            else
            {
                // Without valid output data from the original, the wrapper shows a steady On, and
                // the passed value, which may be null, is not read.
                output = LedValueEventArgs.On;
            }

            m_switchFunction.SendToDisplays(output);
        }
    }
}
