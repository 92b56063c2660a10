/*
 * Base for tile meters, with one leg for each driver. Every instance registers in one static list.
 * The first constructor starts a single shared timer, which calls UpdateLevel on each registered
 * control every RefreshPeriodMs, and Dispose takes the control off that list. Prepare decides the
 * mode. Meter prepare data fills one bar per leg and records how the source values arrive. Any
 * other prepare data switches to manual mode, where Display feeds function values straight to the
 * drivers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// A meter on a tile with one leg per driver. A meter function's prepare data names the meter
    /// entries; they are split into one bar a leg, and UpdateLevel, called for every meter control
    /// RefreshPeriodMs apart, reads their values from the meter slots. Any other function drives
    /// the meter by hand (manual mode): an int value lights that many segments, a real value is a
    /// level in dB.
    /// </summary>
    public abstract class MeterAssignerControl : AssignerControl
    {
        /// <summary>
        /// One shared timer at this period refreshes every meter control about 25 times a second.
        /// </summary>
        private const int RefreshPeriodMs = 40;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MeterAssignerControl", SourceLevels.Warning);
        /// <summary>
        /// Shared by all instances and guarded by locking the list itself.
        /// </summary>
        private static readonly List<MeterAssignerControl> s_meterControls = new List<MeterAssignerControl>();
        /// <summary>
        /// Created once, by the first constructor that runs; later constructors reuse it.
        /// </summary>
        private static Timer s_refreshTimer;

        protected readonly IReadOnlyList<TileMeterDriver> m_meterDrivers;
        /// <summary>
        /// Indexed like m_meterDrivers; a leg that got no bar from the last prepare holds a cleared
        /// entry.
        /// </summary>
        protected readonly MeterFormatConverter.SingleMeterBarInfo[] m_meterBarInfos;
        /// <summary>
        /// Stays Invalid until the first Prepare.
        /// </summary>
        protected OutputValidity m_outputValidity = OutputValidity.Invalid;
        protected MeterOverloadDisplayMode m_meterOverloadDisplayMode;
        private readonly bool m_useLargestPossibleFormat;

        protected MeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileMeterDriver meterDriver)
            : this(name, regularity, regular, index, new[] { meterDriver })
        {
        }

        protected MeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index, IReadOnlyList<TileMeterDriver> meterDrivers, bool useLargestPossibleFormat = false)
            : base(name, regularity, regular, index)
        {
            m_meterDrivers = meterDrivers;
            m_meterBarInfos = new MeterFormatConverter.SingleMeterBarInfo[meterDrivers.Count];
            m_useLargestPossibleFormat = useLargestPossibleFormat;
            lock (s_meterControls)
            {
                s_meterControls.Add(this);
                // The first tick and each later tick come RefreshPeriodMs apart. Creating the
                // timer inside the same lock as the registration keeps two constructors on
                // different threads from starting two timers.
                s_refreshTimer ??= new Timer(RefreshMeters, null, RefreshPeriodMs, RefreshPeriodMs);
            }
        }

        public int NumTileMeterLegs => m_meterDrivers.Count;

        /// <summary>
        /// The meter follows values its function sends rather than meter slots.
        /// </summary>
        public bool ManualMeterDisplayMode { get; private set; } = true;

        /// <summary>
        /// The metered values are levels in dB already, not amplitudes.
        /// </summary>
        protected bool ValuesAlreadydB { get; private set; }

        /// <summary>
        /// The source applied rise and fall itself.
        /// </summary>
        protected bool BallisticsAlreadyDone { get; private set; }

        public MeterOverloadDisplayMode MeterOverloadDisplayMode => m_meterOverloadDisplayMode;

        public abstract void UpdateLevel();

        public override void Prepare(PrepareEventArgs e)
        {
            m_outputValidity = e.OutputValid;
            // Any prepare data that is not MeterPrepareEventArgs puts the control in manual mode.
            ManualMeterDisplayMode = !(e is MeterPrepareEventArgs);
            // Clearing first means legs beyond the bars returned, and every leg after a switch to
            // manual mode, keep no stale bar.
            Array.Clear(m_meterBarInfos, 0, m_meterBarInfos.Length);
            if (e is MeterPrepareEventArgs meterPrepare)
            {
                var bars = MeterFormatConverter.ProcessPrepareData(NumTileMeterLegs, meterPrepare, m_useLargestPossibleFormat);
                // Bounded by both counts. Two drivers and three bars fill legs 0 and 1. Two
                // drivers and one bar fill leg 0 and leave leg 1 cleared.
                for (var leg = 0; leg < m_meterBarInfos.Length && leg < bars.Count; leg++)
                {
                    m_meterBarInfos[leg] = bars[leg];
                }
                m_meterOverloadDisplayMode = meterPrepare.MeterOverloadDisplayMode;
                BallisticsAlreadyDone = meterPrepare.BallisticsAlreadyApplied;
                // The Count check is needed because All is true on an empty list. Without it, a
                // meter with no sources would be treated as already in dB.
                ValuesAlreadydB = meterPrepare.SourceInfoList.Count > 0 && meterPrepare.SourceInfoList.All(source => source.FormattingInfo?.ComponentType == FormatComponentType.DbValue);
            }
            else if (m_outputValidity == OutputValidity.Invalid)
            {
                // Only a manual-mode prepare with Invalid output blanks the drivers. In meter mode
                // the drivers are left to UpdateLevel.
                foreach (var driver in m_meterDrivers)
                {
                    driver.TurnOff();
                }
            }
        }

        public override void Display(ValueEventArgs e)
        {
            // In meter mode the levels come from meter slots through UpdateLevel, so values sent
            // by the function are ignored.
            if (!ManualMeterDisplayMode)
            {
                return;
            }

            foreach (var driver in m_meterDrivers)
            {
                switch (e)
                {
                    case IntValueEventArgs segments:
                        // Segments divided by the driver's segment count. For example, 6 of 12
                        // segments gives 0.5. A driver without segments divides by 1, so any count
                        // of 1 or more gives a fraction of at least 1.
                        driver.DisplayTestModeFraction((double)segments.IntValue / ((driver as IDrivesSegmentedMeter)?.NumSegments ?? 1));
                        break;
                    case RealValueEventArgs level:
                        driver.SendLevel(level.RealValue);
                        break;
                }
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            lock (s_meterControls)
            {
                // After removal, later ticks no longer reach this control. A tick that has already
                // copied the list may still call it once.
                s_meterControls.Remove(this);
            }
            base.Dispose(canDisposeManagedResources);
        }

        private static void RefreshMeters(object state)
        {
            MeterAssignerControl[] controls;
            lock (s_meterControls)
            {
                // The copy is taken under the lock. Controls added or removed during the loop then
                // don't disturb it, and UpdateLevel runs without holding the lock.
                controls = s_meterControls.ToArray();
            }

            foreach (var control in controls)
            {
                // A failure in one control is logged and the loop goes on to the rest. When
                // ProcessUtil.UnhandledExceptionsTerminateProcess is set, the rethrow ends this
                // tick instead.
                try
                {
                    control.UpdateLevel();
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"{control.Id} failed to update: {e.Message}");
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
        }
    }
}
