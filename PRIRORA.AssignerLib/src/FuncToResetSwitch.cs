/*
 * Adapts a resettable function to a generated switch, where pressing the switch or forcing it on
 * sends a reset value to that function. A nested control is tied to the resettable function and,
 * on each Prepare, hands that data to the switch function. The switch function derives its output
 * validity from the resettable function's input validity and, when no legends were given, builds
 * "Reset" legends from it. The switch function in turn calls back into the adaptor to light the
 * pressed LED and inject the reset through the control. The FunctionId constructors assign the
 * control to the resettable function, while the ControlId constructor only builds the objects.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib {
    public class FuncToResetSwitch {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FuncToResetSwitch");

        private readonly ResettableFuncControl m_resettableFuncControl;

        private readonly ResetSwitchFunction m_switchFunction;
        public AssignerFunction SwitchFunction => m_switchFunction;

        internal bool UseAdaptedFunctionLegends { get; }

        private readonly LedValueEventArgs m_pressedLedValue;

        /// <summary>
        /// Starting legend when none is given; replaced by adapted legends on the first prepare.
        /// </summary>
        private static readonly string[] s_defaultLegends = {"RTRS"};

        /// <summary>
        /// Builds the switch function id from the new name and the resettable function's
        /// regularity, regular and index.
        /// </summary>
        public FuncToResetSwitch(FunctionId resettableFunctionId, string switchFunctionName,
            string[] switchFunctionLegends = null, LedValueEventArgs pressedLedValue = null)
            : this(resettableFunctionId,
                new FunctionId(switchFunctionName, resettableFunctionId.Regularity, resettableFunctionId.Regular,
                    resettableFunctionId.Index), switchFunctionLegends, pressedLedValue) {
        }

        /// <summary>
        /// Builds the control id from the switch function's id with a suffix on the name, then
        /// assigns the control.
        /// </summary>
        public FuncToResetSwitch(FunctionId resettableFunctionId, FunctionId switchFunctionId,
            string[] switchFunctionLegends = null, LedValueEventArgs pressedLedValue = null)
            : this(
                new ControlId(switchFunctionId.Name + ".FuncToResetSwitchCon", switchFunctionId.Regularity,
                    switchFunctionId.Regular, switchFunctionId.Index), switchFunctionId, switchFunctionLegends,
                pressedLedValue) {
            // Runs after the chained constructor has built the control and the switch function.
            Assigner.TheAssigner.AssignById(m_resettableFuncControl, resettableFunctionId);
        }

        /// <summary>
        /// Builds the control and the switch but does not assign the control to any function.
        /// </summary>
        public FuncToResetSwitch(ControlId resettableFuncControlId, FunctionId switchFunctionId,
            string[] switchFunctionLegends = null, LedValueEventArgs pressedLedValue = null) {
            // Defaults to Flash for the LED while the switch is held.
            m_pressedLedValue = pressedLedValue ?? LedValueEventArgs.Flash;
            
            // When no legends are given, the legends are rebuilt from each prepare of the
            // resettable function.
            UseAdaptedFunctionLegends = switchFunctionLegends == null;

            m_resettableFuncControl = new ResettableFuncControl(resettableFuncControlId, this);

            m_switchFunction = new ResetSwitchFunction(switchFunctionId, switchFunctionLegends ?? s_defaultLegends,
                this);
        }

        /// <summary>
        /// Sends a reset value carrying the originating surface to the resettable function through
        /// the control.
        /// </summary>
        private void InjectResetValue(short originatingSurfaceId) {
            var resetValue = new ResetValueEventArgs(originatingSurfaceId);

            m_resettableFuncControl.Send(resetValue);
        }

        /// <summary>
        /// Listens to the resettable function only for its prepare data; its Send is the path for
        /// reset values.
        /// </summary>
        protected class ResettableFuncControl : AssignerControl {
            private readonly FuncToResetSwitch m_adaptor;

            public ResettableFuncControl(ControlId controlId, FuncToResetSwitch adaptor) : base(controlId) {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e) {
                // no per se function feedback (lights will enable the control)
            }

            public override void Prepare(PrepareEventArgs e) {
                // pass on to switch function (to mirror input validitiy, base colour etc.)
                m_adaptor.m_switchFunction.PassOnPrepareData(e);
            }
        }

        /// <summary>
        /// Starts with no LED value, invalid validities and units, an achromatic base colour and
        /// the given legends.
        /// </summary>
        protected class ResetSwitchFunction : AssignerFunction {
            private readonly FuncToResetSwitch m_adaptor;

            public ResetSwitchFunction(FunctionId functionToCreateId, string[] legends, FuncToResetSwitch adaptor)
                : base(functionToCreateId,
                    DisplayAs.Switch,
                    null, InputValidity.Invalid, OutputValidity.Invalid,
                    DisplayUnits.Invalid, LedColourType.Achromatic, true) {
                m_adaptor = adaptor;
                AddLegends(legends);
            }

            /// <summary>
            /// Only SwitchValueEventArgs are handled; other types are logged and dropped, and event
            /// types not listed below, such as SwitchForcedOff, do nothing.
            /// </summary>
            protected internal override void Input(ValueEventArgs e) {
                if (!(e is SwitchValueEventArgs switchValue)) {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "FuncToResetSwitch received invalid input {0}", e);
                    return;
                }

                switch (switchValue.SwitchValue) {
                    case SwitchEventType.ValuePushed:
                        // The LED is set to the pressed value before the reset is sent.
                        SendToDisplays(m_adaptor.m_pressedLedValue);
                        m_adaptor.InjectResetValue(e.SurfaceId);
                        break;
                    case SwitchEventType.SwitchForcedOn:
                        // Forced on resets without changing the LED.
                        m_adaptor.InjectResetValue(e.SurfaceId);
                        break;
                    case SwitchEventType.ValueReleased:
                        SendToDisplays(LedValueEventArgs.Off);
                        break;
                }
            }

            internal void PassOnPrepareData(PrepareEventArgs resettableFunctionPrepareArgs) {
                
                // The switch is valid as an output only while the resettable function accepts
                // input.
                var outputValidity = resettableFunctionPrepareArgs.InputValid == InputValidity.Valid
                    ? OutputValidity.Valid
                    : OutputValidity.Invalid;

                // Set here because the helper call below is told not to copy output validity.
                SetOutputValidity(outputValidity, false);

                if (m_adaptor.UseAdaptedFunctionLegends) {
                    // use current legends of the function to create an adpated set
                    // to run the control function

                    var legendsCountInResettable = resettableFunctionPrepareArgs.Legends?.Count ?? 0;

                    // One extra slot for the leading short legend. Example: legends [Gain, G] give
                    // [Rst, Reset Gain, Reset G]; null legends give just [Rst].
                    var adaptedLegends = new string[legendsCountInResettable + 1];

                    adaptedLegends[0] = "Rst";

                    if (resettableFunctionPrepareArgs.Legends != null) {
                        for (var i = 0; i < legendsCountInResettable; i++) {
                            adaptedLegends[i + 1] = "Reset " + resettableFunctionPrepareArgs.Legends[i];
                        }
                    }
                    
                    // Applied before the helper call, which is told not to copy legends, so these
                    // stay in place.
                    ReplaceLegends(adaptedLegends, false);
                }

                // invalid passed on from resettable func (as "InputValid" state) -> for control function no output
                HelperFunctions.PassOnPrepareData(resettableFunctionPrepareArgs, this, false, true, false, true);
            }
        }
    }
}
