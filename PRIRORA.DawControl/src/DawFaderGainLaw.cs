/*
 * Converts between a DAW's integer fader position and a gain in decibels. It uses two parallel
 * breakpoint tables that the constructor picks once from the DAW type. Both directions go through
 * Map, which finds the value in the source table with a binary search. Outside the table's range
 * Map clamps to the first or last entry, and inside it interpolates linearly between the two
 * surrounding breakpoints. The tables are never changed after construction, so one instance serves
 * any number of conversions.
 */
#region

using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using static PRIRORA.NetworkTypes.DawTypeEx;

#endregion

namespace PRIRORA.DawControl
{
    public class DawFaderGainLaw
    {
        /// <summary>
        /// Runs parallel to m_decibelValues: entry i of each table is the same breakpoint. Map
        /// needs both tables to have the same count, and whichever table is the source must be
        /// ascending for PositionInSequence's binary search.
        /// </summary>
        private readonly IReadOnlyList<double> m_dawFaderPositionValues;
        private readonly IReadOnlyList<double> m_decibelValues;

        /// <summary>
        /// cubaseNuendoSetToTwelve matters only for Cubase and Nuendo.
        /// </summary>
        public DawFaderGainLaw(DawType dawType, bool cubaseNuendoSetToTwelve = false)
        {
            // If this is a HUI protocol DAW then the mapping never changes, so we use the HUI mapping
            if (dawType.IsHuiProtocolBased())
            {
                // Every HUI-based DAW shares this one table pair, and cubaseNuendoSetToTwelve has
                // no effect on it.
                HuiFaderGainMap.GetPriroraToHuiDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
            }
            // If this is an MCU protocol DAW then certain DAWs have well-known MCU mappings, so use those as priority
            else if (dawType.IsMcuProtocolBased())
            {
                if (dawType == DawType.LogicPro)
                {
                    McuFaderGainMap.GetPriroraToLogicProDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
                }
                //  Cubase 9 and before has +6dB headroom, 10 and after have +12dB headroom.
                else if (dawType == DawType.Cubase || dawType == DawType.Nuendo)
                {
                    if (cubaseNuendoSetToTwelve)
                    {
                        McuFaderGainMap.GetPriroraToCubaseNuendoTwelveDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
                    }
                    else
                    {
                        McuFaderGainMap.GetPriroraToCubaseNuendoSixDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
                    }
                }
                else if (dawType == DawType.StudioOne)
                {
                    McuFaderGainMap.GetPriroraToStudioOneDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
                }
                else if (dawType == DawType.Ableton)
                {
                    McuFaderGainMap.GetPriroraToAbletonLiveDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
                }
                else if (dawType == DawType.Luna)
                {
                    McuFaderGainMap.GetPriroraToLunaDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
                }
                else if (dawType == DawType.Pyramix)
                {
                    McuFaderGainMap.GetPriroraToPyramixDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
                }
                else if (dawType == DawType.Mixbus)
                {
                    McuFaderGainMap.GetPriroraToMixbusDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
                }
                else if (dawType == DawType.Reaper)
                {
                    McuFaderGainMap.GetPriroraToReaperDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
                }
                else
                {
                    // Any MCU-based DAW type not listed above gets the generic MCU tables.
                    McuFaderGainMap.GetPriroraToGenericMcuDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
                }
            }
            else // Not valid - so is treated the same as HUI protocol DAW types.
            {
                // The tables are loaded before the failure is reported, so both readonly fields
                // are assigned on this path too.
                HuiFaderGainMap.GetPriroraToHuiDecibelAndFaderPositionValues(out m_decibelValues, out m_dawFaderPositionValues);
                PriroraAssert.Fail($"No known fader law for DawType {dawType.ToString()}");
            }
        }

        public double DawFaderPosToDb(int dawPos)
        {
            // A position beyond either end of the table gives that end's dB value.
            return Map(dawPos, m_dawFaderPositionValues, m_decibelValues, out double _);
        }

        public int DbToDawFaderPos(double dbs)
        {
            return DbToDawFaderPos(dbs, out _);
        }

        /// <summary>
        /// dbsRestrictedToRange returns the input clamped to the table's dB range; a value inside
        /// the range comes back unchanged. Convert.ToInt32 rounds the interpolated position to the
        /// nearest integer and sends halves to the even neighbour.
        /// </summary>
        public int DbToDawFaderPos(double dbs, out double dbsRestrictedToRange)
        {
            return System.Convert.ToInt32(Map(dbs, m_decibelValues, m_dawFaderPositionValues, out dbsRestrictedToRange));
        }

        private static double LinearInterpolation(double valueIn, double sourceRangeMin, double sourceRangeMax, double destRangeMin, double destRangeMax)
        {
            // Map calls this only when the source entries at pos-1 and pos bracket valueIn, so the
            // divisor is non-zero as long as adjacent source entries differ.
            return ((destRangeMax - destRangeMin) * (valueIn - sourceRangeMin) / (sourceRangeMax - sourceRangeMin)) + destRangeMin;
        }
        private static double Map(double val, IReadOnlyList<double> sourceValues, IReadOnlyList<double> destValues, out double restrictedVal)
        {
            
            // For example, take positions {0, 100, 200} with dB {-60, -10, 0}. Position 150 gives
            // pos 2, interpolates between -10 and 0, and returns -5. Position -20 gives pos 0 and
            // returns -60.
            var pos = PositionInSequence(sourceValues, val);
            double valueOut;
            if (pos == 0)
            {
                valueOut = destValues[0];
                restrictedVal = sourceValues[0];
            }
            else if (pos == destValues.Count)
            {
                // pos equals Count when val is at or above the last source entry. Comparing it
                // with destValues.Count relies on both tables having the same length.
                valueOut = destValues[destValues.Count - 1];
                restrictedVal = sourceValues[sourceValues.Count - 1];
            }
            else
            {
                var sourceMin = sourceValues[pos - 1];
                var sourceMax = sourceValues[pos];

                var destMin = destValues[pos - 1];
                var destMax = destValues[pos];
                valueOut = LinearInterpolation(val, sourceMin, sourceMax, destMin, destMax);
                restrictedVal = val;
            }
            return valueOut;
        }

        private static int PositionInSequence(IReadOnlyList<double> scalePoints, double point)
        {
            // Returns the smallest index whose value is greater than point: 0 at or below the
            // first entry, Count at or above the last. The test against the last entry comes
            // first, so a value equal to it clamps instead of interpolating.
            if (point >= scalePoints[scalePoints.Count - 1]) return scalePoints.Count;
            if (point <= scalePoints[0]) return 0;

            // Here max is the lower bound and min the upper bound; the answer stays within [max,
            // min] as the loop narrows the range until they meet. Tracing 150 in {0, 100, 200}:
            // max is 0 and min is 2, the midpoint entry 100 is not above 150, so max becomes 2 and
            // the loop ends.
            var min = scalePoints.Count - 1;
            var max = 0;
            while (max != min)
            {
                if (scalePoints[max + ((min - max) / 2)] > point)
                    min = max + ((min - max) / 2);
                else
                    max = max + ((min - max) / 2) + 1;
            }
            return max;
        }
    }
}
