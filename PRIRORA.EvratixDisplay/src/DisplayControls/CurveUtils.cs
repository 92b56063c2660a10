using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    /// <summary>
    /// Helper functions for normalizing tube curve data to Tempest.
    /// </summary>
    public static class CurveUtils
    {
        /// <summary>
        /// Converts a List of floats to a List of doubles.
        /// </summary>
        /// <param name="readOnlyList">The List of floats.</param>
        /// <returns>A List of floats as doubles.</returns>
        public static IReadOnlyList<double> FloatsToDoublesList(this IReadOnlyList<float> readOnlyList)
        {
            // Capacity is preset to the source count so the list never regrows; each float widens
            // to double exactly.
            var returnList = new List<double>(readOnlyList.Count);
            foreach (var item in readOnlyList)
            {
                returnList.Add(item);
            }

            return returnList;
        }

        /// <summary>
        /// Resizes Equalizer curve data to the desired number of points within a specified horizontal range.
        /// </summary>
        /// <param name="minPos">The minimum position on the horizontal range.</param>
        /// <param name="maxPos">The maximum position on the horizontal range.</param>
        /// <param name="reqMinPos">The start position of the required horizontal range.</param>
        /// <param name="reqMaxPos">The end position of the required horizontal range.</param>
        /// <param name="dataArray">The data to resize.</param>
        /// <param name="reqNumPoints">The required number of points for the returned data.</param>
        /// <returns></returns>
        public static IReadOnlyList<double> ResizeEQCurveData(double minPos, double maxPos, double reqMinPos, double reqMaxPos,
                                                              IReadOnlyList<double> dataArray, int reqNumPoints)
        {
            // The horizontal range is changed first, then the result is resampled, so reqNumPoints
            // is the final length.
            return ChangeSizeOfData(ChangeHorizontalRange(minPos, maxPos, reqMinPos, reqMaxPos, dataArray), reqNumPoints);
        }

        /// <summary>
        /// Scales values from one range to another.
        /// </summary>
        /// <param name="minPos">The minimum position to scale from.</param>
        /// <param name="maxPos">The maximum position to scale from.</param>
        /// <param name="newScaleMinPos">The starting index of the new range.</param>
        /// <param name="newScaleMaxPos">The ending index of the new range.</param>
        /// <param name="dataArray">The data to scale.</param>
        /// <returns>A list of elements scaled to the new range.</returns>
        public static List<int> ScaleValues(double minPos, double maxPos, int newScaleMinPos, int newScaleMaxPos,
                                            IReadOnlyList<double> dataArray)
        {
            // Both ranges must be strictly increasing; equal bounds would make oldSize zero and
            // divide by it.
            PriroraAssert.Assert(minPos < maxPos && newScaleMinPos < newScaleMaxPos, "minPos is greater than maxPos in ScaleValues.");
            var returnList = new List<int>(dataArray.Count);
            var oldSize    = maxPos - minPos;
            var newSize    = newScaleMaxPos - newScaleMinPos;

            // Values outside [minPos, maxPos] are clamped to the nearest end of the new range
            // rather than extrapolated.
            foreach (var val in dataArray)
            {
                if (minPos <= val && val <= maxPos)
                {
                    // Example: minPos 0, maxPos 10, new range 0..100, val 2.5 gives 2.5 * 10 + 0 =
                    // 25.
                    returnList.Add((int)Math.Round((val - minPos) * (newSize / oldSize) + newScaleMinPos)); // Do not type cast before finishing operation. (Can result in rounding error)
                }
                else if (minPos > val)
                {
                    returnList.Add(newScaleMinPos);
                }
                else
                {
                    returnList.Add(newScaleMaxPos);
                }
            }

            return returnList;
        }

        private static IReadOnlyList<double> ChangeSizeOfData(IReadOnlyList<double> dataArray, int numPoints)
        {
            var returnArray  = new List<double>(numPoints);
            // Spacing in source indices between output points. Example: 5 points resampled to 9
            // gives 4 / 8 = 0.5. numPoints of 1 divides by zero, and fewer than 2 still adds both
            // ends.
            var indexSpacing = (dataArray.Count - 1.0) / (numPoints - 1);

            // The first and last source values are copied unchanged so the endpoints stay exact;
            // only interior points are interpolated.
            returnArray.Add(dataArray[0]);
            var index = indexSpacing;
            // Loops numPoints - 2 times because the two endpoints are added outside the loop.
            for (var i = 0; i < numPoints - 2; ++i)
            {
                // When index is whole, lower equals higher and the fraction is zero, so the source
                // value is copied directly.
                var lower  = (int)Math.Floor(index);
                var higher = (int)Math.Ceiling(index);
                returnArray.Add(Interpolate(dataArray[lower], dataArray[higher], index - lower));
                // Adding the spacing builds up floating error over many points; the last value is
                // taken straight from the array, so that error never reaches the final point.
                index += indexSpacing;
            }

            returnArray.Add(dataArray[dataArray.Count - 1]);

            return returnArray;
        }

        private static IReadOnlyList<double> ChangeHorizontalRange(double minPos, double maxPos, double reqMinPos, double reqMaxPos,
                                                                   IReadOnlyList<double> dataArray)
        {
            // Unlike ScaleValues, equal bounds are allowed here.
            PriroraAssert.Assert(minPos <= maxPos && reqMinPos <= reqMaxPos, "Minimum position is greater than maximum position in ChangeHorizontalRange.");
            // Points are treated as evenly spaced on a log scale, so each index step multiplies
            // position by multFactor. minPos and maxPos must both be positive and nonzero for the
            // log to be defined.
            var multFactor      = GetMultiplicationFactor(minPos, maxPos, dataArray.Count);
            var returnArray     = dataArray.ToList();
            List<double> begin  = null;
            var low = 0;

            // A requested start below the data's start is padded with zeros. The padding is built
            // separately and put in front at the end, so the index arithmetic below still uses the
            // original data positions.
            if (reqMinPos < minPos)
            {
                // Gives the number of multiplicative steps from minPos down to reqMinPos. This is
                // negative when reqMinPos < minPos and multFactor > 1.
                var startIndex = GetIndexDoubleOfXValueFromMultFactor(minPos, reqMinPos, multFactor);
                begin = Enumerable.Repeat(0.0, (int)Math.Ceiling(startIndex)).ToList();
            }
            else if (reqMinPos > minPos)
            {
                // Fractional source index of reqMinPos. The value there is interpolated and
                // becomes the new first element.
                var startIndex  = GetIndexDoubleOfXValueFromMultFactor(reqMinPos, minPos, multFactor);
                var lowerIndex  = (int)Math.Floor(startIndex);
                var higherIndex = (int)Math.Ceiling(startIndex);
                var newVal      = Interpolate(returnArray[lowerIndex], returnArray[higherIndex], startIndex - lowerIndex);
                // Leading points are dropped. low records how many were dropped, so later original
                // indices can be shifted by it.
                returnArray.RemoveRange(0, lowerIndex);
                low             = lowerIndex;
                returnArray[0]  = newVal;
            }

            // Adjust the anticipated data length if the requested range was less than
            // the actual range. This allows for a more aptly sized array, which will
            // have less error in the backwards calculation.
            if (reqMaxPos > maxPos)
            {
                var endIndex = GetIndexDoubleOfXValueFromMultFactor(reqMaxPos, maxPos, multFactor);
                returnArray.AddRange(Enumerable.Repeat(0.0, (int)Math.Ceiling(endIndex)));
            }
            else if (reqMaxPos < maxPos)
            {
                // Indexed from minPos rather than the current start, so the result is an original
                // index; subtracting low maps it into the trimmed list.
                var endIndex    = GetIndexDoubleOfXValueFromMultFactor(reqMaxPos, minPos, multFactor);
                var lowerIndex  = (int)Math.Floor(endIndex);
                var higherIndex = (int)Math.Ceiling(endIndex);
                var newVal      = Interpolate(returnArray[lowerIndex - low], returnArray[higherIndex - low], endIndex - lowerIndex);
                // Everything from higherIndex onward is removed, then the interpolated value at
                // reqMaxPos is appended as the new last point.
                returnArray.RemoveRange(higherIndex - low, returnArray.Count - (higherIndex - low));
                returnArray.Add(newVal);
            }

            // The zero padding goes in front only after both trims, so it does not shift the
            // indices used above.
            if (begin != null)
            {
                begin.AddRange(returnArray);
                returnArray = begin;
            }

            return returnArray;
        }

        private static double GetMultiplicationFactor(double firstVal, double secondVal)
        {
            return secondVal / firstVal;
        }

        private static double GetMultiplicationFactor(double startVal, double endVal, int numPoints)
        {
            // Ratio between neighbouring points on a log spacing. Example: 20 to 20000 over 4
            // points gives 1000^(1/3) = 10.
            return Math.Exp(Math.Log(endVal / startVal) / (numPoints - 1));
        }

        private static double GetIndexDoubleOfXValueFromMultFactor(double valueToIndex, double startPos, double multFactor)
        {
            // Number of multFactor steps from startPos to valueToIndex. Example: value 200, start
            // 20, factor 10 gives index 1.
            return Math.Log(valueToIndex / startPos, multFactor);
        }

        private static double GetLogConvertedVal(int index, double multFactor, double startPos)
        {
            return Math.Pow(multFactor, index) * startPos;
        }

        private static double Interpolate(double startVal, double endVal, double amountBetween)
        {
            // Linear blend: amountBetween 0 returns startVal and 1 returns endVal.
            return ((endVal - startVal) * amountBetween) + startVal;
        }
    }
}
