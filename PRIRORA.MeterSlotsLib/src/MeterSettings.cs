/*
 * A singleton that holds meter timing and ballistics settings, each read from a
 * FunctionViewerControl that a small private holder class wraps. A holder copies the control's
 * RealValueEventArgs into a cached value when it is built and again on every change of the
 * control. The duration holders then re-raise PeakHoldDurationChanged or OverloadDurationChanged.
 * Duration lookups try a per-domain/type control, then the global control, then a constant
 * default. Attack and release rates come only from global controls and fall back to constants and
 * precomputed deltas. Duration controls may be registered once per key; a repeat asserts and the
 * first control stays in use.
 */
using System;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Some global meter settings.
    /// </summary>
    public class MeterSettings : Singleton<MeterSettings>
    {
        #region Static Fields and Properties

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MeterSettings",
            System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// Durations are in seconds and are returned directly by the duration getters; the two
        /// rates only pass through RateToDelta, so 10 gives an attack delta of 2000 and 500 a
        /// release delta of -40.
        /// </summary>
        private const int DefaultPeakHoldDurationSec = 1,
                          DefaultOverloadDurationSec = 5,
                          DefaultAttackRateMs20Db = 10,
                          DefaultReleaseRateMs20Db = 500;

        /// <summary>
        /// Computed once at type initialisation, so AttackDelta and ReleaseDelta have a value
        /// before any control is registered; the constants they use are compile-time values, so
        /// field order does not matter here.
        /// </summary>
        private static readonly double s_defaultAttackDelta = RateToDelta(DefaultAttackRateMs20Db, true);
        private static readonly double s_defaultReleaseDelta = RateToDelta(DefaultReleaseRateMs20Db, false);

        /// <summary>
        /// Both stay null until RegisterGlobalAttackAndReleaseRateControls runs, which is why the
        /// rate properties below use null-conditional fallbacks; each call to that method replaces
        /// both holders without any duplicate check.
        /// </summary>
        private BallisticsFuncViewerCtrlAndRealValue m_globalAttackRateCtrl, m_globalReleaseRateCtrl;
        /// <summary>
        /// Null until RegisterGlobalPeakHoldAndOverloadDurationControls runs; the
        /// Get...ForDomainAndType methods check for null, but the Global... properties do not.
        /// </summary>
        private FuncViewerCtrlAndRealValue m_globalPeakHoldDurationCtrl, m_globalOverloadDurationCtrl;

        /// <summary>
        /// Static and settable, starting at 40; nothing in this class reads it.
        /// </summary>
        public static double MeterUpdateMs { get; set; } = 40;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when peak hold duration has changed.
        /// </summary>
        public event EventHandler<EventArgs> PeakHoldDurationChanged;

        /// <summary>
        /// Occurs when overload duration has changed.
        /// </summary>
        public event EventHandler<EventArgs> OverloadDurationChanged;

        /// <summary>
        /// Raises the peak hold duration changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data</param>
        private void RaisePeakHoldDurationChangedEvent(object sender, EventArgs e)
        {
            // Copying the delegate to a local before invoking means a handler removed between the
            // null check and the call cannot cause a null dereference.
            EventHandler<EventArgs> handler = PeakHoldDurationChanged;
            handler?.Invoke(sender, e);
        }

        /// <summary>
        /// Raises the overload duration changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data</param>
        private void RaiseOverloadDurationChangedEvent(object sender, EventArgs e)
        {
            EventHandler<EventArgs> handler = OverloadDurationChanged;
            handler?.Invoke(sender, e);
        }

        #endregion

        /// <summary>
        ///     Registers a control(s) that specifyies metering attack and release rates.  These control(s)
        ///     are to be considered authoratative
        /// </summary>
        /// <param name="attackControl"></param>
        /// <param name="releaseControl"></param>
        public void RegisterGlobalAttackAndReleaseRateControls(FunctionViewerControl attackControl,
            FunctionViewerControl releaseControl)
        {
            // Allow control over attack rate and setup so that external controls can feed the meterslots.
            m_globalAttackRateCtrl = new BallisticsFuncViewerCtrlAndRealValue(attackControl, true,
                DefaultAttackRateMs20Db);

            // Allow control over release rate and setup so that external controls can feed the meterslots.
            m_globalReleaseRateCtrl = new BallisticsFuncViewerCtrlAndRealValue(releaseControl, false,
                DefaultReleaseRateMs20Db);
        }

        /// <summary>
        ///     Registers a control(s) that specifyies metering peak hold and overload durations.  These control(s)
        ///     are to be considered authoratative
        /// </summary>
        /// <param name="peakHoldControl"></param>
        /// <param name="overloadControl"></param>
        public void RegisterGlobalPeakHoldAndOverloadDurationControls(FunctionViewerControl peakHoldControl,
            FunctionViewerControl overloadControl)
        {
            // Peak hold and overload are guarded separately, so a repeat for one does not stop the
            // first registration of the other.
            if (m_globalPeakHoldDurationCtrl == null)
            {
                // The holder seeds its value from the control when the control already holds a
                // real value, otherwise from the 1 second default.
                m_globalPeakHoldDurationCtrl = new FuncViewerCtrlAndRealValue(peakHoldControl,
                    DefaultPeakHoldDurationSec);
                m_globalPeakHoldDurationCtrl.ValueChanged += RaisePeakHoldDurationChangedEvent;

                // Raised at once so listeners re-read the new control's current value; this raise
                // passes the singleton as sender, while later raises forwarded from the holder
                // pass the holder.
                RaisePeakHoldDurationChangedEvent(this, EventArgs.Empty);
            }
            else
            {
                // On a repeat the new control is ignored and the first registration stays in
                // force.
                PriroraAssert.Fail("Cannot register a global FunctionViewerControl twice for peak hold.");
            }

            if (m_globalOverloadDurationCtrl == null)
            {
                m_globalOverloadDurationCtrl = new FuncViewerCtrlAndRealValue(overloadControl,
                    DefaultOverloadDurationSec);
                m_globalOverloadDurationCtrl.ValueChanged += RaiseOverloadDurationChangedEvent;

                RaiseOverloadDurationChangedEvent(this, EventArgs.Empty);
            }
            else
            {
                PriroraAssert.Fail("Cannot register a global FunctionViewerControl twice for overload.");
            }
        }

        /// <summary>
        /// Per domain/type overrides keyed by MakeKey; a key found here wins over the global
        /// control in the Get...ForDomainAndType methods.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, FuncViewerCtrlAndRealValue>
            m_peakHoldDurationCtrls = new System.Collections.Generic.Dictionary<int, FuncViewerCtrlAndRealValue>(),
            m_overloadDurationCtrls = new System.Collections.Generic.Dictionary<int, FuncViewerCtrlAndRealValue>();

        /// <summary>
        /// A null control is skipped, so either duration may be registered alone for a domain and
        /// meter type.
        /// </summary>
        public void RegisterPeakHoldAndOverloadDurationControls(FunctionViewerControl peakHoldControl,
            FunctionViewerControl overloadControl,
            MeterDomain domain, short meterType)
        {
            int key = MakeKey(domain, meterType);

            if (peakHoldControl != null)
            {
                if (!m_peakHoldDurationCtrls.ContainsKey(key))
                {
                    FuncViewerCtrlAndRealValue ctrlAndRealValue = new FuncViewerCtrlAndRealValue(peakHoldControl,
                        DefaultPeakHoldDurationSec);
                    m_peakHoldDurationCtrls[key] = ctrlAndRealValue;
                    ctrlAndRealValue.ValueChanged += RaisePeakHoldDurationChangedEvent;

                    // The same event as the global control is raised, carrying no key, so
                    // subscribers must query again through Get...ForDomainAndType to learn the
                    // current value.
                    RaisePeakHoldDurationChangedEvent(this, EventArgs.Empty);
                }
                else
                {
                    PriroraAssert.Fail(string.Format("Cannot register a FunctionViewerControl twice for peak hold key {0} {1}",
                        domain, meterType));
                }
            }

            if (overloadControl != null)
            {
                if (!m_overloadDurationCtrls.ContainsKey(key))
                {
                    FuncViewerCtrlAndRealValue ctrlAndRealValue =
                        new FuncViewerCtrlAndRealValue(overloadControl, DefaultOverloadDurationSec);
                    m_overloadDurationCtrls[key] = ctrlAndRealValue;
                    ctrlAndRealValue.ValueChanged += RaiseOverloadDurationChangedEvent;

                    RaiseOverloadDurationChangedEvent(this, EventArgs.Empty);
                }
                else
                {
                    PriroraAssert.Fail(string.Format("Cannot register a FunctionViewerControl twice for overload key {0} {1}",
                        domain, meterType));
                }
            }
        }

        /// <summary>
        /// Gets the peak hold duration in seconds for the specified meter domain/type. If no registered
        /// setting for the domain/type it will attempt to check the global setting and if none defined
        /// it will return a default value.
        /// </summary>
        /// <param name="meterDomain">The meter domain.</param>
        /// <param name="meterType">Type of the meter.</param>
        /// <returns></returns>
        public double GetPeakHoldDurationForDomainAndType(MeterDomain meterDomain, short meterType)
        {
            FuncViewerCtrlAndRealValue ctrl;
            // Lookup order is per-type control, then global control, then constant, so a
            // registered per-type value hides the global one for that key only.
            if (m_peakHoldDurationCtrls.TryGetValue(MakeKey(meterDomain, meterType), out ctrl))
            {
                return ctrl.Value;
            }
            if (m_globalPeakHoldDurationCtrl != null)
            {
                return m_globalPeakHoldDurationCtrl.Value;
            }
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose,
                $"GetPeakHoldDuration: No registered peak hold duration setting for {meterDomain} {meterType} or a global setting so returning default.");

            // The int constant widens to double, so with nothing registered this returns 1.0.
            return DefaultPeakHoldDurationSec;
        }

        /// <summary>
        /// Gets the overload duration in seconds for the specified meter domain/type. If no registered
        /// setting for the domain/type it will attempt to check the global setting and if none defined
        /// it will return a default value.
        /// </summary>
        /// <param name="meterDomain">The meter domain.</param>
        /// <param name="meterType">Type of the meter.</param>
        /// <returns></returns>
        public double GetOverloadDurationForDomainAndType(MeterDomain meterDomain, short meterType)
        {
            FuncViewerCtrlAndRealValue ctrl;
            if (m_overloadDurationCtrls.TryGetValue(MakeKey(meterDomain, meterType), out ctrl))
            {
                return ctrl.Value;
            }
            if (m_globalOverloadDurationCtrl != null)
            {
                return m_globalOverloadDurationCtrl.Value;
            }
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose,
                $"GetOverloadDuration: No registered overload duration setting for {meterDomain} {meterType} or a global setting so returning default.");

            return DefaultOverloadDurationSec;
        }

        /// <summary>
        /// Needs the global peak hold and overload controls to be registered first; before that the
        /// field is null and reading this property throws NullReferenceException.
        /// </summary>
        public double GlobalPeakHoldDuration => m_globalPeakHoldDurationCtrl.Value;

        public double GlobalOverloadHoldDuration => m_globalOverloadDurationCtrl.Value;

        /// <summary>
        /// Without a registered global control the rate properties give the constants and the delta
        /// properties give the precomputed static deltas.
        /// </summary>
        public int AttackRate => m_globalAttackRateCtrl?.Value ?? DefaultAttackRateMs20Db;

        public double AttackDelta => m_globalAttackRateCtrl?.BallisticsDelta ?? s_defaultAttackDelta;

        public int ReleaseRate => m_globalReleaseRateCtrl?.Value ?? DefaultReleaseRateMs20Db;

        public double ReleaseDelta => m_globalReleaseRateCtrl?.BallisticsDelta ?? s_defaultReleaseDelta;

        private static int MakeKey(MeterDomain domain, short meterType)
        {
            // The domain fills the low 16 bits and meterType the high 16; a domain whose value is
            // 3 with meterType 2 gives 0x00020003. A negative meterType yields a negative key.
            return (ushort) (int) domain | (meterType << 16);
        }

        public static double RateToDelta(double rate, bool attack)
        {
            // A zero or negative rate becomes 1, which avoids division by zero and gives the
            // steepest delta of plus or minus 20000. Attack deltas are positive and release deltas
            // negative.
            double sanitisedRate = rate > 0 ? rate : 1;
            return attack ? 20000 / sanitisedRate : -20000 / sanitisedRate;
        }

        private class FuncViewerCtrlAndRealValue
        {
            protected readonly FunctionViewerControl m_control;

            public FuncViewerCtrlAndRealValue(FunctionViewerControl ctrl, double initVal)
            {
                m_control = ctrl;
                // A control value that is not a RealValueEventArgs leaves the supplied initial
                // value in place.
                Value = m_control.Value is RealValueEventArgs
                    ? (m_control.Value as RealValueEventArgs).RealValue
                    : initVal;
                // The subscription is never removed, so the holder lives as long as the control
                // raises events.
                m_control.ValueChanged += ControlOnValueChanged;
            }

            protected virtual void ControlOnValueChanged(object sender, EventArgs e)
            {
                // Non-real values are ignored: Value keeps its last real reading and no event is
                // forwarded.
                var realValue = (m_control.Value as RealValueEventArgs);
                if (realValue != null)
                {
                    Value = realValue.RealValue;
                    EventHandler<EventArgs> handler = ValueChanged;
                    handler?.Invoke(this, EventArgs.Empty);
                }
            }

            public double Value { get; protected set; }

            public event EventHandler<EventArgs> ValueChanged;
        }

        /// <summary>
        /// Unlike the real-valued holder this raises no event, so changes to attack or release rate
        /// reach consumers only when they next read the rate or delta properties.
        /// </summary>
        private class FuncViewerCtrlAndIntValue
        {
            protected readonly FunctionViewerControl m_control;

            public FuncViewerCtrlAndIntValue(FunctionViewerControl ctrl, int initVal)
            {
                m_control = ctrl;
                Value = m_control.Value is RealValueEventArgs
                    ? (m_control.Value as RealValueEventArgs).RealValueAsInt
                    : initVal;
                m_control.ValueChanged += ControlOnValueChanged;
            }

            protected virtual void ControlOnValueChanged(object sender, EventArgs e)
            {
                var realValue = (m_control.Value as RealValueEventArgs);
                if (realValue != null)
                {
                    Value = realValue.RealValueAsInt;
                }
            }

            public int Value { get; protected set; }
        }

        private class BallisticsFuncViewerCtrlAndRealValue : FuncViewerCtrlAndIntValue
        {
            private readonly bool m_isAttack;

            public BallisticsFuncViewerCtrlAndRealValue(FunctionViewerControl ctrl, bool isAttack, int initVal)
                : base(ctrl, initVal)
            {
                m_isAttack = isAttack;
                // Derived after the base constructor has set Value, so the delta matches the
                // control's current reading or the default rate.
                BallisticsDelta = RateToDelta(Value, m_isAttack);
            }

            public double BallisticsDelta { get; private set; }

            /// <summary>
            /// Replaces the base handler rather than calling it, repeating the Value update and
            /// then recomputing BallisticsDelta so the two stay in step.
            /// </summary>
            protected override void ControlOnValueChanged(object sender, EventArgs e)
            {
                var realValue = (m_control.Value as RealValueEventArgs);
                if (realValue != null)
                {
                    Value = realValue.RealValueAsInt;
                    BallisticsDelta = RateToDelta(Value, m_isAttack);
                }
            }
        }
    }
}
