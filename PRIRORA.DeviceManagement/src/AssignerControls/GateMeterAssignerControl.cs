/*
 * Shows one gain-reduction level on a single tile meter, taken from the entries of the first meter
 * bar. Each entry's raw reading is turned into dB: readings already in dB pass through, and linear
 * readings are converted with 20·log10. NaN, negative and exactly-9 linear readings are skipped.
 * The lowest dB of the remaining readings is sent to the driver. If no reading remains, or output
 * is invalid, the meter is turned off, and manual display mode leaves it untouched.
 */
using System;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.MeterSlotsLib;

#pragma warning disable 1591    // Not going to do doc comments on these classes

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class  GateMeterAssignerControl : MeterAssignerControl
    {
        /// <summary>
        /// This is the level that corresponds to zero, but that could be an overly severe gain reduction.
        /// </summary>
        private const double ZeroLevelDb = -1000;


        public GateMeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index, IHasMeterRangeInfo meterRangeInfo, TileMeterDriver meterDriver) 
            : base(name, regularity, regular, index, meterDriver)
        {
        }

        /// <summary>
        /// Only the first driver is used; the constructor hands the base exactly one driver.
        /// </summary>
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
                // A missing bar or invalid output blanks the meter instead of showing a stale
                // level.
                if (meterBarInfo == null || m_outputValidity != OutputValidity.Valid)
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
                        // NaN readings leave valuedB null, so they take no part in the result.
                        if (!Double.IsNaN(raw))
                        {
                            // A linear reading of 0.5 gives 20·log10(0.5) ≈ -6.02 dB; 0 maps to
                            // ZeroLevelDb (-1000), because log10(0) would be negative infinity.
                            if (!ValuesAlreadydB)
                            {
                                // Gated special if negative or 9
                                if (raw != 9 && raw >= 0)
                                    valuedB = raw > 0 ? 20 * Math.Log10(raw) : ZeroLevelDb;
                            }
                            else
                                valuedB = raw;
                        }

                        if (valuedB != null)
                        {
                            // The first usable reading seeds the result and later ones keep the
                            // lower value; -3 and -12 give -12.
                            if (firstChannelLevel == null)
                                firstChannelLevel = valuedB;
                            else
                                // Gated takes greatest gate
                                firstChannelLevel = Math.Min(firstChannelLevel.Value, valuedB.Value);
                        }
                    }

                    // Reached with null when every entry was skipped or the bar had no entries.
                    if (firstChannelLevel == null)
                        MeterDriver.TurnOff();
                    else
                        MeterDriver.SendLevel(firstChannelLevel.Value);
                }
            }
        }
    }
}
