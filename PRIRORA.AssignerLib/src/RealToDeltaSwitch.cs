/*
 * Turns a real-valued function into a push switch that nudges it. RealToDeltaSwitchBase assigns a
 * RealControl to the real function and exposes a DeltaSwitchFunction as SwitchFunction. The
 * control caches the latest prepare and display events and calls back into the adaptor. Prepare
 * data is forwarded to the switch without input validity; the adaptor instead sets validity from
 * SwitchInputShouldBeValid. When the switch is touched or an increment starts, the subclass's
 * GetSwitchActionValue builds the value sent back through the control: a delta percentage, the
 * cached real value plus a fixed Delta, or a scroll value.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Sends a fixed DeltaPercentage to the real function on each press. It keeps no copy of the
    /// real value, so its validity is only the base rule.
    /// </summary>
    public class DeltaToDeltaSwitch : RealToDeltaSwitchBase
    {
        public int DeltaPercentage { get; set; }

        public DeltaToDeltaSwitch(FunctionId realFunctionId, string switchFunctionName, int deltaPercentage, string[] switchFunctionLegends = null)
            : base(realFunctionId, switchFunctionName, switchFunctionLegends)
        {
            // The assert checks only the constructor argument; the settable DeltaPercentage
            // property is not checked.
            PriroraAssert.Assert(deltaPercentage != 0, "deltaPercentage is zero");

            DeltaPercentage = deltaPercentage;
        }

        protected override void ApplyControlPrepareData(PrepareEventArgs e)
        {
            if (!(e is DeltaPrepareEventArgs))
            {
                // Only logs. A plain PrepareEventArgs whose output and input are both Invalid is
                // accepted silently, while a null argument or any other type or validity is
                // reported. The same check appears in RealToDeltaSwitch and ScrollToDeltaSwitch.
                if (e?.GetType() != typeof(PrepareEventArgs) || e.OutputValid != OutputValidity.Invalid || e.InputValid != InputValidity.Invalid)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "Expected DeltaPrepareEventArgs, got " + e?.GetType());
                }
            }
        }

        protected override ValueEventArgs GetSwitchActionValue(short surfaceId)
        {
            // The magnitude is passed separately, so -5 gives (-5, 100, 5, surfaceId).
            return new DeltaValueEventArgs(DeltaPercentage, 100, Math.Abs(DeltaPercentage), surfaceId);
        }
    }

    public class RealToDeltaSwitch : RealToDeltaSwitchBase
    {
        public double Delta { get; set; }

        public RealToDeltaSwitch(FunctionId realFunctionId, string switchFunctionName, string[] switchFunctionLegends, double delta) 
            : base (realFunctionId, switchFunctionName, switchFunctionLegends)
        {
            Delta = delta;
        }
                
        protected override void ApplyControlPrepareData(PrepareEventArgs e)
        {
            // A wrong argument type leaves the cached prepare data null, which makes
            // SwitchInputShouldBeValid return false.
            m_latestRealPrepareEventArgs = e as RealPrepareEventArgs;

            if (m_latestRealPrepareEventArgs == null)
            {
                if (e?.GetType() != typeof(PrepareEventArgs) || e.OutputValid != OutputValidity.Invalid || e.InputValid != InputValidity.Invalid)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "Expected RealPrepareEventArgs, got " + e?.GetType());
                }
            }

            // ControlPrepared calls UpdateInputValidity right after this. Clearing the display
            // value here therefore also makes the input invalid until the next real display
            // arrives.
            if (e.OutputValid != OutputValidity.AreAValid)
            {
                // Invalidate our display value so that we don't use it for any calculations
                m_latestRealValueEventArgs = null;
            }
        }

        protected override void ApplyControlDisplayData(ValueEventArgs e)
        {
            // A display of the wrong type clears the cached value, so the switch goes invalid and
            // GetSwitchActionValue returns null. Unlike the base, each display also recomputes
            // validity, because the travel check depends on the current value.
            m_latestRealValueEventArgs = e as RealValueEventArgs;

            if (m_latestRealValueEventArgs == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "Expected RealValueEventArgs, got " + e?.GetType());
            }

            UpdateInputValidity();
        }

        /// <summary>
        /// Valid only when three things hold: the base rule, both a prepare and a display are
        /// cached, and the value after the press stays inside the inclusive travel range. With
        /// travel 0 to 1 and a value of 0.9, a Delta of 0.2 gives 1.1 and is invalid, while -0.2
        /// gives 0.7 and is valid.
        /// </summary>
        protected override bool SwitchInputShouldBeValid()
        {
            bool valid = false;

            if (base.SwitchInputShouldBeValid())
            {
                var realPrepareEventArgs = m_latestRealPrepareEventArgs;
                var realDisplayEventArgs = m_latestRealValueEventArgs;

                if (realPrepareEventArgs != null && realDisplayEventArgs != null)
                {
                    double latestRealValue = realDisplayEventArgs.RealValue;

                    double min = realPrepareEventArgs.TravelMin;
                    double max = realPrepareEventArgs.TravelMax;


                    double valueAfterApply = latestRealValue + Delta;

                    valid = valueAfterApply >= min && valueAfterApply <= max;
                }
            }

            return valid;
        }

        protected override ValueEventArgs GetSwitchActionValue(short surfaceId)
        {
            ValueEventArgs result = null;

            RealValueEventArgs realDisplayEventArgs = m_latestRealValueEventArgs;

            if (realDisplayEventArgs != null)
            {
                // Sends the absolute target, the cached value plus Delta, rather than a relative
                // step. Returning null when nothing is cached makes ApplySwitchAction send
                // nothing.
                result = new RealValueEventArgs(realDisplayEventArgs.RealValue + Delta, surfaceId);
            }

            return result;
        }

        RealPrepareEventArgs m_latestRealPrepareEventArgs;
        RealValueEventArgs m_latestRealValueEventArgs;
    }

    /// <summary>
    /// Owns the control on the real function and the switch function. It leaves the cached data,
    /// the extra validity rules and the press value to subclasses.
    /// </summary>
    public abstract class RealToDeltaSwitchBase
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealToDeltaSwitchBase");

        protected RealToDeltaSwitchBase(FunctionId realFunctionId, string switchFunctionName, string[] switchFunctionLegends = null)
        {
            // Caller-supplied legends stay fixed. Without them the switch starts with
            // s_defaultSwitchLegends and lets prepare data pass legends through.
            PassLegendsThrough = switchFunctionLegends == null;

            string controlName = switchFunctionName + "RealToDeltaSwitchControl";
            m_realControl = new RealControl(controlName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, this);

            // The switch function takes switchFunctionName but the real function's regularity,
            // regular and index.
            m_deltaSwitchFunction = new DeltaSwitchFunction(switchFunctionName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, switchFunctionLegends ?? s_defaultSwitchLegends, this);

            // Assigned last, once both m_realControl and m_deltaSwitchFunction exist, since the
            // control's Prepare and Display callbacks reach the switch function.
            Assigner.TheAssigner.AssignById(m_realControl, realFunctionId);
        }

        void ControlPrepared()
        {
            // Subclass caching runs before validity is recomputed, so the check sees the new
            // prepare data.
            ApplyControlPrepareData(m_realControl.LatestPrepareEventArgs);
            UpdateInputValidity();
        }

        void ControlDisplayed()
        {
            ApplyControlDisplayData(m_realControl.LatestValueEventArgs);
        }

        protected virtual void ApplyControlPrepareData(PrepareEventArgs e)
        {

        }

        protected virtual void ApplyControlDisplayData(ValueEventArgs e)
        {

        }

        protected void UpdateInputValidity()
        {
            bool switchInputShouldBeValid = SwitchInputShouldBeValid();

            m_deltaSwitchFunction.SetInputValidity(switchInputShouldBeValid ? InputValidity.Valid : InputValidity.Invalid, true);
        }

        /// <summary>
        /// Base rule: false until a prepare has arrived, then true only when its InputValid is
        /// Valid.
        /// </summary>
        protected virtual bool SwitchInputShouldBeValid()
        {
            PrepareEventArgs latestPrepareArgs = m_realControl.LatestPrepareEventArgs;

            if (latestPrepareArgs == null)
            {
                return false;
            }
            else
            {
                return latestPrepareArgs.InputValid == InputValidity.Valid;
            }
        }

        /// <summary>
        /// Called from DeltaSwitchFunction.Input on a touch or increment start. A null value from
        /// the subclass means nothing is sent.
        /// </summary>
        void ApplySwitchAction(short surfaceId)
        {
            ValueEventArgs switchActionValue = GetSwitchActionValue(surfaceId);

            if (switchActionValue != null)
            {
                m_realControl.Send(switchActionValue);
            }
        }

        protected abstract ValueEventArgs GetSwitchActionValue(short surfaceId);

        public AssignerFunction SwitchFunction => m_deltaSwitchFunction;

        protected bool PassLegendsThrough { get; }
        

        #region Helper classes
        protected class RealControl : AssignerControl
        {
            readonly RealToDeltaSwitchBase m_adaptor;
            public ValueEventArgs LatestValueEventArgs { get; private set; }
            public PrepareEventArgs LatestPrepareEventArgs { get; private set; }

            public RealControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, RealToDeltaSwitchBase adaptor)
                : base(controlName, controlRegularity, controlRegular, controlIndex)
            {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e)
            {
                LatestValueEventArgs = e;
                m_adaptor.ControlDisplayed();
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Prepare data is forwarded to the switch function before caching, but input
                // validity is not. UpdateInputValidity sets it from SwitchInputShouldBeValid
                // inside ControlPrepared.
                HelperFunctions.PassOnPrepareData(e, m_adaptor.m_deltaSwitchFunction, m_adaptor.PassLegendsThrough, true, passOnInputValidity: false);
                LatestPrepareEventArgs = e;
                m_adaptor.ControlPrepared();
            }
        }

        protected class DeltaSwitchFunction : AssignerFunction
        {
            readonly RealToDeltaSwitchBase m_adaptor;
            /// <summary>
            /// Created with InputValidity.Invalid and a Grey base colour, so it stays unusable
            /// until a prepare makes the adaptor recompute validity.
            /// </summary>
            public DeltaSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, string[] legends, RealToDeltaSwitchBase adaptor)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.Switch, null, InputValidity.Invalid, OutputValidity.AreAValid, DisplayUnits.Percentage, LedColourType.Grey, true)
            {
                m_adaptor = adaptor;
                AddLegends(legends);
            }

            protected internal override void Input(ValueEventArgs e)
            {
                SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;

                if (switchValueEventArgs == null)
                {
                    RealToDeltaSwitchBase.s_trace.TraceEvent(TraceEventType.Error, 0, "RealToDeltaSwitch.DeltaSwitchFunction received invalid input {0}", e);
                    return;
                }

                SwitchEventType switchValue = switchValueEventArgs.SwitchValue;

                // The LED follows the push: on when touched, off when released.
                if (switchValue == SwitchEventType.PushTouched)
                {
                    SendToDisplays(LedValueEventArgs.On);
                }
                else if (switchValue == SwitchEventType.PushReleased)
                {
                    SendToDisplays(LedValueEventArgs.Off);
                }

                // Only a touch or the start of an increment triggers the action. Release and other
                // switch values change at most the LED.
                if (switchValue == SwitchEventType.PushTouched || switchValue == SwitchEventType.IncrementStarted)
                {
                    m_adaptor.ApplySwitchAction(switchValueEventArgs.SurfaceId);
                }
            }

            public override bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
            {
                // Any validity update, including one that leaves validity unchanged, turns the LED
                // off first.
                SendToDisplays(LedValueEventArgs.Off);

                return base.SetInputValidity(validity, prepareAgain);
            }
        }
        #endregion

        readonly RealControl m_realControl;
        readonly DeltaSwitchFunction m_deltaSwitchFunction;

        static readonly string[] s_defaultSwitchLegends = { "RtoD" };
    }

    /// <summary>
    /// Sends a fixed ScrollValue on each press. Like DeltaToDeltaSwitch, it only checks the prepare
    /// type and uses the base validity rule.
    /// </summary>
    public class ScrollToDeltaSwitch : RealToDeltaSwitchBase
    {
        public int ScrollValue { get; set; }

        public ScrollToDeltaSwitch(FunctionId realFunctionId, string switchFunctionName, int scrollValue, string[] switchFunctionLegends = null)
            : base(realFunctionId, switchFunctionName, switchFunctionLegends)
        {
            ScrollValue = scrollValue;
        }

        protected override void ApplyControlPrepareData(PrepareEventArgs e)
        {
            if (!(e is ScrollPrepareEventArgs))
            {
                if (e?.GetType() != typeof(PrepareEventArgs) || e.OutputValid != OutputValidity.Invalid || e.InputValid != InputValidity.Invalid)
                {
                    s_trace.TraceEvent(TraceEventType.Error, "Expected ScrollPrepareEventArgs, got " + e?.GetType());
                }
            }
        }

        protected override ValueEventArgs GetSwitchActionValue(short surfaceId)
        {
            return new ScrollValueEventArgs(ScrollValue, surfaceId);
        }
    }
}
