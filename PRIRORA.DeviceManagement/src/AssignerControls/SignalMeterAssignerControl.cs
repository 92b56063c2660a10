/*
 * Drives signal-level meters on one or more tile meter legs, each with its own dB range. On each
 * UpdateLevel, every entry's bar and peak readings are converted to dB for each leg. DAW entries
 * go through the Hui segment table, and other readings are clamped to the leg's range. The largest
 * bar value and the largest marker value across entries are taken. Ballistics are applied to the
 * bar unless they were already done, and then level, marker and overload flags are sent to the
 * leg's driver. The smoothed bar level for each leg is kept in LevelInfo between calls and reset
 * to its initial dB by Prepare.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.MeterSlotsLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class SignalMeterAssignerControl : MeterAssignerControl
    {
        /// <summary>
        /// Stopwatch timestamp of the previous automatic update. It starts at 0, so the first dt is
        /// large and the bar can reach its target in one step.
        /// </summary>
        private long m_lastUpdate;

        /// <summary>
        /// State for one leg: the dB range, the matching linear bounds, and the current smoothed
        /// bar level.
        /// </summary>
        private class LevelInfo
        {
            public double dBLevel { get; set; }
            public double MinSignalLevel { get; }
            public double MaxSignalLevel { get; }
            public double MinMeterdB { get; }
            public double MaxMeterdB { get; }
            public double InitialMeterdB { get; }

            public LevelInfo(double minMeterdB, double maxMeterdB, double initialMeterdB)
            {
                MinMeterdB = minMeterdB;
                MaxMeterdB = maxMeterdB;
                // Linear = 10^(dB/20); a MinMeterdB of -60 gives 0.001, and a MaxMeterdB of 6
                // gives about 1.995.
                MinSignalLevel = Math.Pow(10, 0.05 * MinMeterdB);
                MaxSignalLevel = Math.Pow(10, 0.05 * MaxMeterdB);
                InitialMeterdB = initialMeterdB;
                dBLevel = InitialMeterdB;
            }
        }

        private const MeterDisplayType DisplayType = MeterDisplayType.TopAndBottomMarkers;

        private readonly LevelInfo[] m_levelInfos;

        public SignalMeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index, 
         IHasMeterRangeInfo meterRangeInfo, TileMeterDriver meterDriver) 
            : this(name, regularity, regular, index, new IHasMeterRangeInfo[]{meterRangeInfo}, 
                new TileMeterDriver[] { meterDriver }) 
        {
        }

        public SignalMeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            IReadOnlyList<IHasMeterRangeInfo> meterRangeInfos, IReadOnlyList<TileMeterDriver> meterDrivers, bool useLargestPossibleFormat = false)
            : base(name, regularity, regular, index, meterDrivers, useLargestPossibleFormat)            
        {
            // The array is sized once from the first list. SetMeterRangeInfos then fills it and
            // asserts that its count matches the drivers.
            m_levelInfos = new LevelInfo[meterRangeInfos.Count];
            SetMeterRangeInfos(meterRangeInfos);
        }

        /// <summary>
        /// Rebuilds every leg's LevelInfo, which also resets its bar level to the new initial dB.
        /// The list must be non-empty and have one entry per driver.
        /// </summary>
        public void SetMeterRangeInfos(IReadOnlyList<IHasMeterRangeInfo> meterRangeInfos)
        {
            PriroraAssert.Assert(meterRangeInfos.Count == m_meterDrivers.Count);
            PriroraAssert.Assert(meterRangeInfos.Count > 0);

            for (var i = 0; i < meterRangeInfos.Count; i++)
            {
                m_levelInfos[i] = new LevelInfo(meterRangeInfos[i].MinMeterdB, meterRangeInfos[i].MaxMeterdB,
                    meterRangeInfos[i].InitialMeterdB);
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // The base is prepared first, then each leg's bar level is reset so startup begins
            // from the initial dB.
            base.Prepare(e);

            foreach (var levelInfo in m_levelInfos)
            {
                // Force level to appropriate initial value before prepare (startup)
                levelInfo.dBLevel = levelInfo.InitialMeterdB;
            }
        }

        /// <summary>
        /// Look-up table for Hui+ meter values.
        /// </summary>
        /// <param name="nSegments"></param>
        /// <returns></returns>
        public static double HuiSegmentsToDb(int nSegments)
        {
            // Maps a Hui segment count to dB; 7 segments gives -10 dB. Zero gives negative
            // infinity, and counts above 12 or below 0 fall to 0 dB.
            switch (nSegments)
            {
                case 0:
                    return Double.NegativeInfinity;
                case 1:
                    return -60;
                case 2:
                    return -50;
                case 3:
                    return -40;
                case 4:
                    return -30;
                case 5:
                    return -20;
                case 6:
                    return -14;
                case 7:
                    return -10;
                case 8:
                    return -8;
                case 9:
                    return -6;
                case 10:
                    return -4;
                case 11:
                    return -2;
                case 12:
                    return 0;
                default:
                    return 0;
            }
        }

        public sealed override void UpdateLevel()
        {
            if (ManualMeterDisplayMode)
            {
                // Do not update meter automatically
            }
            else 
            {
                //Calculate elapsed seconds
                var currentTime = Stopwatch.GetTimestamp();
                // Timestamp ticks are divided by ticks per second; 50,000 ticks at a frequency of
                // 10,000,000 is 0.005 s. The timestamp is updated even when every leg is off, so
                // the next dt is measured from this call.
                var dt = (currentTime - m_lastUpdate) /((double) Stopwatch.Frequency);
                m_lastUpdate = currentTime;

                // Drivers, level infos and bar infos are all indexed by the same leg number, so
                // each must hold at least NumTileMeterLegs items.
                for (var iLeg = 0; iLeg < NumTileMeterLegs; iLeg++)
                {

                    var driver = m_meterDrivers[iLeg];
                    var levelInfo = m_levelInfos[iLeg];
                    var meterBarInfo = m_meterBarInfos[iLeg];

                    if (meterBarInfo == null || m_outputValidity != OutputValidity.Valid)
                    {
                        driver.TurnOff();
                    }
                    else
                    {
                        // Both views start at the initial dB, so the maximum over entries never
                        // drops below it. With no entries, the bar's target is the initial level.
                        var levelView = levelInfo.InitialMeterdB;
                        var markerLevelView = levelInfo.InitialMeterdB;

                        var meterBarEntries = meterBarInfo.MeterEntries;
                        var anyMarkerMeterOverLoaded = false;
                        var anyMeterMeterOverLoaded = false;
                        foreach (var meterEntry in meterBarEntries)
                        {
                            // Element 0 is used for the bar and element 1 for the marker.
                            var raws = MeterSlots.GetRawAndPeakMeterValue(meterEntry);

                            var raw = raws[0];
                            double valuedB;
                            // A NaN reading is set to the initial dB, which cannot raise the
                            // maximum.
                            if (Double.IsNaN(raw))
                            {
                                valuedB = levelInfo.InitialMeterdB;
                            }
                            else if (meterEntry.IsDawMeter())
                            {
                                // Huijground convert to double
                                valuedB = HuiSegmentsToDb(Convert.ToInt32(raw));
                            }
                            else if (ValuesAlreadydB)
                            {
                                valuedB = raw;
                                // Readings below the range sit 1e-9 under MinMeterdB instead of
                                // exactly on it; readings above the range are clipped at
                                // MaxMeterdB.
                                if (valuedB < levelInfo.MinMeterdB)
                                {
                                    valuedB = levelInfo.MinMeterdB - 1E-9;
                                }
                                else if (valuedB > levelInfo.MaxMeterdB)
                                {
                                    valuedB = levelInfo.MaxMeterdB;
                                }
                            }
                            else
                            {
                                // A zero or negative linear reading is set to the initial dB
                                // without calling Log10.
                                if (raw <= 0)
                                {
                                    valuedB = levelInfo.InitialMeterdB; // Effectively turn off at this resolution                         
                                }
                                else
                                {
                                    var signalLevel = raw;
                                    // With a range of -60 to +6 dB, 0.0005 is raised to just under
                                    // 0.001, giving slightly below -60 dB. A reading of 0.5 stays
                                    // as it is and gives about -6.02 dB.
                                    if (signalLevel < levelInfo.MinSignalLevel)
                                    {
                                        signalLevel = levelInfo.MinSignalLevel - 1E-9;
                                    }
                                    else if (signalLevel > levelInfo.MaxSignalLevel)
                                    {
                                        signalLevel = levelInfo.MaxSignalLevel;
                                    }
                                    valuedB = 20 * Math.Log10(signalLevel);
                                }
                            }


                            // The peak reading goes through the same conversion and clamping as
                            // the bar reading.
                            var markerRaw = raws[1];
                            double markerValuedB;
                            if (Double.IsNaN(markerRaw))
                            {
                                markerValuedB = levelInfo.InitialMeterdB;
                            }
                            else if (meterEntry.IsDawMeter())
                            {
                                // Huijground convert to double
                                markerValuedB = HuiSegmentsToDb(Convert.ToInt32(markerRaw));
                            }
                            else if (ValuesAlreadydB)
                            {
                                markerValuedB = markerRaw;
                                if (markerValuedB < levelInfo.MinMeterdB)
                                {
                                    markerValuedB = levelInfo.MinMeterdB - 1E-9;
                                }
                                else if (markerValuedB > levelInfo.MaxMeterdB)
                                {
                                    markerValuedB = levelInfo.MaxMeterdB;
                                }
                            }
                            else
                            {
                                if (markerRaw <= 0)
                                {
                                    markerValuedB = levelInfo.InitialMeterdB; // Effectively turn off at this resolution                         
                                }
                                else
                                {
                                    var markerSignalLevel = markerRaw;
                                    if (markerSignalLevel < levelInfo.MinSignalLevel)
                                    {
                                        markerSignalLevel = levelInfo.MinSignalLevel - 1E-9;
                                    }
                                    else if (markerSignalLevel > levelInfo.MaxSignalLevel)
                                    {
                                        markerSignalLevel = levelInfo.MaxSignalLevel;
                                    }
                                    markerValuedB = 20 * Math.Log10(markerSignalLevel);
                                }
                            }

                            // Overload flags are fetched only when the display mode shows
                            // overloads, and they are ORed across all entries.
                            if (MeterOverloadDisplayModeHelpers.AnyOverloadDisplayRequired(MeterOverloadDisplayMode))
                            {
                                MeterSlots.GetMeterOverloads(meterEntry, out var iMarkerOverLoaded,
                                    out var iMeterOverLoaded);
                                anyMarkerMeterOverLoaded |= iMarkerOverLoaded;
                                anyMeterMeterOverLoaded |= iMeterOverLoaded;
                            }
                            // The largest reading across entries wins; -12 and -3 give -3.
                            levelView = Math.Max(levelView, valuedB);
                            markerLevelView = Math.Max(markerLevelView, markerValuedB);
                        }

                        // When ballistics were done upstream, the bar jumps straight to the
                        // target.
                        if (BallisticsAlreadyDone)
                        {
                            levelInfo.dBLevel = levelView;
                        }
                        else
                        {
                            //Check for rise
                            var isRising = levelView >= levelInfo.dBLevel;
                            // The scaled delta depends on direction and current level. Multiplying
                            // it by the elapsed seconds gives this update's step.
                            var deltaDb = MeterTableScale.GetScaledDeltaDb(isRising, levelInfo.dBLevel,
                                MeterDisplayType.TopAndBottomMarkers);

                            deltaDb = deltaDb*dt;

                            // The step is capped so the bar never passes its target. Going from
                            // -20 toward -10 at 100 per second with dt 0.05 gives a step of 5,
                            // reaching -15. A next dt of 0.2 gives 20, capped to 5, reaching -10.
                            if (isRising)
                                deltaDb = Math.Min(deltaDb, levelView - levelInfo.dBLevel);
                            else
                                deltaDb = Math.Max(deltaDb, levelView - levelInfo.dBLevel);

                            levelInfo.dBLevel += deltaDb;
                        }
                        // When the mode prefers infinite hold, the single overload flag comes from
                        // the marker; otherwise it comes from the bar. Both raw flags are passed
                        // as well.
                        var meterOverLoaded = MeterOverloadDisplayModeHelpers.OverloadDisplayPreferInfiniteHold(MeterOverloadDisplayMode)
                            ? anyMarkerMeterOverLoaded : anyMeterMeterOverLoaded;
                        // The bar level is smoothed, but the marker is sent as the raw maximum
                        // over entries.
                        driver.SendLevel(levelInfo.dBLevel, markerLevelView, meterOverLoaded, 
                            anyMarkerMeterOverLoaded, anyMeterMeterOverLoaded);
                    }
                }
            }
        }
    }
}
