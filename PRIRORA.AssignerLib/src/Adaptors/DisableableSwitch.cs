/*
 * Puts a new function in front of an existing switch function so that the switch can be disabled
 * without changing the original. The constructor assigns a private control to the original
 * function's id. It also creates a wrapper function with the same regularity, regular and index
 * but a new name. Input to the wrapper travels through the control to the original, and the
 * original's display values and prepare data travel back through the control to the wrapper. The
 * adaptor tracks whether the last value it forwarded was a Press, so that disabling the wrapper or
 * its input first sends a Release and the original is not left held.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class DisableableSwitch
    {
        /// <summary>
        /// Control bound to the original function; it is the only path between the original and the
        /// wrapper function, in both directions.
        /// </summary>
        protected class DisableableSwitchControl : AssignerControl
        {
            protected readonly DisableableSwitch m_adaptor;

            public DisableableSwitchControl(string name, AssignerRegularity regularity, int regular, int index, DisableableSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                m_adaptor.ControlDisplayValueChanged(e);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Copies the original function's prepare data onto the wrapper function; legends
                // are copied only when the adaptor was built without override legends.
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_switchFunction, m_adaptor.m_passOnLegends, true, true, true);
            }
        }

        /// <summary>
        /// Wrapper function that other controls are assigned to; its legends start as the override
        /// legends or the placeholder default.
        /// </summary>
        protected class DisableableSwitchFunction : InputDisableableAssignerFunction
        {
            private readonly DisableableSwitch m_adaptor;

            public DisableableSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, DisableableSwitch adaptor, IReadOnlyList<string> initialLegends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, PRIRORA.NetworkTypes.DisplayAs.Legend, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Unknown, LedColourType.NoColour)
            {
                m_adaptor = adaptor;
                AddLegends(initialLegends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e);
                // Any input other than a Press, including a Release, clears the flag, so it is
                // true only while the last forwarded value was a Press.
                m_adaptor.m_sentUnreleasedPress = (e is SwitchValueEventArgs && ((SwitchValueEventArgs)e).SwitchValue == SwitchEventType.Press);
                m_adaptor.m_switchControl.Send(e);
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DisableableSwitch");

        /// <summary>
        /// Placeholder legend used when no override legends are supplied; in that case Prepare
        /// passes on the original's legends instead.
        /// </summary>
        private static readonly string[] s_defaultLegends = new[] {"----"};

        private readonly DisableableSwitchControl m_switchControl;

        private readonly DisableableSwitchFunction m_switchFunction;
        private bool m_passOnLegends;
        private bool m_sentUnreleasedPress;

        public AssignerFunction DisableableAssignerFunction
        {
            get { return m_switchFunction; }
        }

        public FunctionId DisableableFunctionId
        {
            get { return m_switchFunction.Id; }
        }

        public DisableableSwitch(FunctionId originalFunctionId, string disableableSwitchFunctionName, IReadOnlyList<string> overrideLegends = null)
        {
            var assigner = Assigner.TheAssigner;
            // Legends are passed on from the original only when the caller supplied none.
            m_passOnLegends = (overrideLegends == null);
            var legends = overrideLegends ?? s_defaultLegends;

            var disableableSwitchControlName = disableableSwitchFunctionName + "DisableableSwitchControl";
            m_switchControl = new DisableableSwitchControl(disableableSwitchControlName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this);
            m_switchFunction = new DisableableSwitchFunction(disableableSwitchFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this, legends);
            // The control is assigned last, so both m_switchControl and m_switchFunction are
            // already set before anything can reach the control through the assignment.
            assigner.AssignById(m_switchControl, originalFunctionId);
        }

        public DisableableSwitch(String originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex, string disableableSwitchFunctionName, IReadOnlyList<string> overrideLegends = null)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), disableableSwitchFunctionName, overrideLegends)
        {
        }

        public void SetAdaptorFunctionDisable(bool disabled)
        {
            // Releasing first means the original is not left pressed once the wrapper stops
            // forwarding input.
            if (disabled)
            {
                //Release any held switches if disabling interaction.
                ReleaseSwitchIfHeld();
            }
            // true maps to DisabledOutput and false to Enabled; enabling again does not resend any
            // Press.
            m_switchFunction.SetEnable(disabled ? FunctionEnableState.DisabledOutput : FunctionEnableState.Enabled);
        }

        public void SetAdaptorInputFunctionDisable(bool inputDisabled)
        {
            if (inputDisabled)
            {
                //Release any held switches if disabling interaction.
                ReleaseSwitchIfHeld();
            }
            // Uses the same mapping as SetAdaptorFunctionDisable, but applies it through
            // SetInputEnable.
            m_switchFunction.SetInputEnable(inputDisabled ? FunctionEnableState.DisabledOutput : FunctionEnableState.Enabled);
        }

        protected void ControlDisplayValueChanged(ValueEventArgs valueEventArgs)
        {
            m_switchFunction.SendToDisplays(valueEventArgs);
        }

        /// <summary>
        /// Sends a single Release straight through the control to the original and clears the flag,
        /// so a second call sends nothing.
        /// </summary>
        private void ReleaseSwitchIfHeld()
        {
            if (m_sentUnreleasedPress)
            {
                m_sentUnreleasedPress = false;
                m_switchControl.Send(SwitchValueEventArgs.Release);
            }
        }
    }
}
