/*
 * Puts a function in front of an existing switch function that drops any Press arriving too soon
 * after the previous Press. A private control is assigned to the original function. A Press given
 * to the wrapper function must pass a time check before the control sends it on, while other
 * switch values go straight through. LED display values from the original come back through the
 * control to the wrapper's displays. Prepare data from the original is copied onto the wrapper,
 * and legends are copied only when no override legends were given.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
    public partial class DoublePressRejectSwitch
    {
        private class DoublePressRejectSwitchControl : AssignerControl
        {
            protected readonly DoublePressRejectSwitch m_adaptor;

            public DoublePressRejectSwitchControl(string name, AssignerRegularity regularity, int regular, int index, DoublePressRejectSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                // Only LED values are forwarded; any other display type is traced as an error and
                // dropped.
                var traced = e as LedValueEventArgs;
                if (traced == null)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "DoublePressRejectSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                    return;
                }
                m_adaptor.ControlDisplayValueChanged(traced);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_switchFunction, m_adaptor.PassLegendsThrough, true, true, true);
            }
        }

        private partial class DoublePressRejectSwitchFunction : AssignerFunction
        {
            /// <summary>
            /// Minimum gap in milliseconds between two Presses for the second one to be forwarded.
            /// </summary>
            private readonly ulong m_pressRejectThresholdMs;
            /// <summary>
            /// Tick count of the most recent Press, whether that Press was forwarded or rejected.
            /// </summary>
            private ulong m_lastPressMsTicks;
            private readonly DoublePressRejectSwitch m_adaptor;

            protected internal override void Input(ValueEventArgs e)
            {
                var switchVal = e as SwitchValueEventArgs;
                if (switchVal != null)
                {
                    if (switchVal.SwitchValue == SwitchEventType.Press)
                    {
                        var nowTicks = EnvironmentEx.TickCount64;
                        var tickDelta = nowTicks - m_lastPressMsTicks;
                        // Example with a 300 ms threshold: Presses at 1000, 1200 and 1600 ms give
                        // deltas of 200, which is rejected, and 400, which is forwarded.
                        if (tickDelta < m_pressRejectThresholdMs)
                        {
                            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "DoublePressRejectSwitch.Function.Input rejecting a Press event {0} ticks after first Press", tickDelta);
                        }
                        else
                        {
                            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "DoublePressRejectSwitch.Function.Input sending {0} to underlying function via control", switchVal);
                            m_adaptor.m_switchControl.Send(switchVal);
                        }
                        // Updated for rejected Presses too, so a run of Presses that each arrive
                        // within the threshold of the one before keeps being rejected, even if the
                        // whole run lasts longer than the threshold.
                        m_lastPressMsTicks = nowTicks;
                    }
                    else
                    {
                        // Release and every other switch value are forwarded without a time check.
                        m_adaptor.m_switchControl.Send(switchVal);
                    }
                }
                else
                {
                    // Non-switch input is traced and not forwarded.
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "DoublePressRejectSwitch.Function.Input received incorrect input type {0}", e.GetType());
                }
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DoublePressRejectSwitch");

        private static readonly string[] s_defaultLegends = new[] {"----"};

        private readonly DoublePressRejectSwitchFunction m_switchFunction;

        private readonly DoublePressRejectSwitchControl m_switchControl;

        public FunctionId SwitchFunctionId
        {
            get { return m_switchFunction.Id; }
        }

        public DoublePressRejectSwitch(FunctionId originalFunctionId, string rejectSwitchFunctionName, ulong secondPressRejectThresholdMs, string[] rejectSwitchFunctionLegends = null)
        {
            // Legends come through from the original only when none are supplied here.
            PassLegendsThrough = (rejectSwitchFunctionLegends == null);
            var localLegends = rejectSwitchFunctionLegends ?? s_defaultLegends;

            var rejectSwitchControlName = rejectSwitchFunctionName + "RejectSwitchControl";
            m_switchControl = new DoublePressRejectSwitchControl(rejectSwitchControlName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this);
            m_switchFunction = new DoublePressRejectSwitchFunction(new FunctionId(rejectSwitchFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index), this, secondPressRejectThresholdMs, null, LedColourType.NoColour, localLegends);
            // Assigned after the wrapper function exists, because the control's Prepare and
            // Display both use m_switchFunction.
            Assigner.TheAssigner.AssignById(m_switchControl, originalFunctionId);
        }

        public bool PassLegendsThrough { get; }

        protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            m_switchFunction.SendToDisplays(ledValueEventArgs);
        }
    }
}
