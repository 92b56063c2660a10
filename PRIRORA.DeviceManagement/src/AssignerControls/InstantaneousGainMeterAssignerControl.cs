/*
 * Common base for instantaneous gain meters. On each UpdateLevel it reads every entry of the first
 * meter bar and converts linear readings to dB. It folds the readings with the Max or Min rule
 * fixed at construction and sends that single value to the first tile meter driver. No smoothing
 * over time is applied, so each call shows the current combined value directly. Manual display
 * mode skips updating; invalid output, a missing bar or no entries turn the meter off.
 */
using System;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public abstract class InstantaneousGainMeterAssignerControl : MeterAssignerControl
    {
        /// <summary>
        /// This is the level that corresponds to zero, but that could be an overly severe gain reduction.
        /// </summary>
        private const double ZeroLevelDb = -1000;

        /// <summary>
        /// Max is 0, so it is the enum's default value.
        /// </summary>
        public enum CombineAs
        {
            Max=0,
            Min
        }
        /// <summary>
        /// Set once by the subclass through the constructor and never changed afterwards.
        /// </summary>
        private readonly CombineAs m_combineAs;

        protected InstantaneousGainMeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index, IHasMeterRangeInfo meterRangeInfo, TileMeterDriver meterDriver,
            CombineAs combineAs) : base(name, regularity, regular, index, meterDriver)
        {
            m_combineAs = combineAs;
        }

        private TileMeterDriver MeterDriver => m_meterDrivers[0];

        public override void UpdateLevel()
        {
            if (ManualMeterDisplayMode)
            {
                // Do not update meter automatically
            }
            else
            {
                var meterBarInfo = m_meterBarInfos[0];
                // A null MeterEntries counts as empty, so the foreach below never runs over null.
                if (meterBarInfo == null || (meterBarInfo.MeterEntries?.Count ?? 0) == 0 || m_outputValidity != OutputValidity.Valid)
                {
                    MeterDriver.TurnOff();
                }
                else
                {
                    double? firstChannelLevel  = null;
                    
                    foreach (var meterEntry in meterBarInfo.MeterEntries)
                    {
                        var raw = MeterSlots.GetRawMeterValue(meterEntry);

                        double? valuedB = null;
                        if (!Double.IsNaN(raw))
                        {
                            if (!ValuesAlreadydB)
                            {
                                // Negative linear readings are dropped. Zero maps to ZeroLevelDb
                                // instead of log10(0); a reading of 2.0 gives about +6.02 dB.
                                if (raw >= 0)
                                    valuedB = raw > 0 ? 20 * Math.Log10(raw) : ZeroLevelDb;
                            }
                            else
                                valuedB = raw;
                        }

                        if (valuedB != null)
                        {
                            // The first usable reading seeds the fold; each later one is merged
                            // with it under m_combineAs.
                            if (firstChannelLevel == null)
                                firstChannelLevel = valuedB;
                            else
                            {
                                // Any value other than Max or Min would leave the first reading
                                // unchanged.
                                switch (m_combineAs)
                                {
                                    case CombineAs.Max:
                                        firstChannelLevel = Math.Max(firstChannelLevel.Value, valuedB.Value);
                                        break;
                                    case CombineAs.Min:
                                        firstChannelLevel = Math.Min(firstChannelLevel.Value, valuedB.Value);
                                        break;
                                }
                            }
                        }
                    }

                    // Null here means every entry was NaN or negative, so there is nothing to
                    // show.
                    if (firstChannelLevel == null)
                        MeterDriver.TurnOff();
                    else
                        MeterDriver.SendLevel(firstChannelLevel.Value);

                }
            }
        }
    }
}
