using System;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    public abstract class SegmentedMeterDriver : TileMeterDriver, IDrivesSegmentedMeter
    {
        protected double[] SegmentLevels { get; }

        /// <summary>
        /// Flags whether the display is drawn with segment 0 at the top increasing downwards, or with segment 0 at the bottom increasing upwards.
        /// </summary>
        protected bool ReversedDisplay { get; }
        
        protected SegmentedMeterDriver(double[] segmentLevels, bool reversedDisplay)
        {
            SegmentLevels = segmentLevels;
            ReversedDisplay = reversedDisplay;
        }

        /// <summary>
        /// Segment count equals the number of thresholds.
        /// </summary>
        public int NumSegments => SegmentLevels.Length;

        /// <summary>
        /// Returns how many segments to light. SegmentLevels must be sorted ascending for the
        /// binary search. For example, with levels {-40,-20,0}, -30 gives 1 and below -40 gives 0.
        /// </summary>
        protected ushort LevelToSegmentNum(double level, bool? topDown = null)
        {
            var reverseDisplay = topDown ?? ReversedDisplay;
            
            //NOTE : The routine below will return
            // 0 for -infinity
            // NumSegments for +infinity
            // so to avoid hundreds of array / bounds checks
            // we turn off segment output if -inf
            
            var i = Array.BinarySearch(SegmentLevels, level);

            // Below the lowest threshold, so every segment is off.
            if (i == -1)
            {
                // Return 0
                i = 0;
            }
            else if (i >= 0)
            {
                // An exact hit on threshold i lights i+1 segments in normal order but only i when
                // reversed. For example, -20 gives 2 normally and 1 reversed.
                if (!reverseDisplay)
                    i += 1;
            }
            else
            {
                // The complement of a negative result is the count of thresholds below the level,
                // e.g. 5 above 0 gives 3.
                i = ~i;
            }

            return (ushort)i;
        }
    }
}
