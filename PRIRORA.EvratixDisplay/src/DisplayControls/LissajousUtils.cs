using System;
using System.Collections.Generic;
using Timer = System.Timers.Timer;
using System.Threading;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using System.Numerics;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    /// <summary>
    /// Rescales scope points from the plugin's grid to the tile's grid and packs them two per byte.
    /// </summary>
    public static class LissajousUtils
    {
        /// <summary>
        /// The points are read in diamond order, resized to the tile size, then packed in the same
        /// diamond order.
        /// </summary>
        public static byte[] ConvertLissajousData(int pluginResolution, int tileResolution, IReadOnlyList<byte> pointsArray)
        {
            PriroraAssert.Assert(tileResolution > 0, "The resolution given to ConvertLissajousData is invalid.");

            // Each byte holds two 4-bit points, so half the point count (rounded up) is allocated.
            var diamondPoints = new byte[(CalculatePointNumber(tileResolution) + 1) / 2];

            var discretized = DiscretizePoints(pointsArray, pluginResolution);
            var adjusted = ConvertTwoDimensionalArraySize(discretized, tileResolution);
            var flattened = DiamondFlatten(adjusted, diamondPoints);

            return flattened;
        }

        /// <summary>
        /// Counts the cells in the diamond for a square of this size. Even 4 gives (16 + 8) / 2 =
        /// 12; odd 5 gives (25 + 1) / 2 = 13.
        /// </summary>
        public static int CalculatePointNumber(int resolution)
        {
            int returnVal;
            if (resolution % 2 == 0)
            {
                returnVal = (((resolution * resolution) + (2 * resolution)) / 2);
            }
            else
            {
                returnVal = (((resolution * resolution) + 1) / 2);
            }
            return returnVal;
        }

        /// <summary>
        /// Converts a vector of polar values to discrete, rectilinear values.
        /// Works by following the right side of a diamond, column by column.
        /// </summary>
        /// <param name="pointsArray">The vector of polar values to discretize.</param>
        /// <param name="pluginResolution">The resolution that the points map to currently.</param>
        /// <returns>
        /// A two dimensional array of byte values. Each index has the format:
        /// array[y,x] where y will range from (pluginResolution-1) to 0, and x will range from 0 to (pluginResolution-1).
        /// </returns>
        private static byte[,] DiscretizePoints(IReadOnlyList<byte> pointsArray, int pluginResolution)
        {
            var discretePointsArray = new byte[pluginResolution, pluginResolution];

            //Top bound is the upper vertex of the diamond
            int topBound = pluginResolution % 2 == 0 ? pluginResolution / 2 - 1 : (pluginResolution - 1) / 2;
            // The walk starts at the diamond's top vertex in the rightmost column.
            int x = topBound;

            //Right bound is the right vertex of the diamond
            int rightBound = pluginResolution - 1;

            //Minimum step size is the amount the number of rows jumps by between each new row
            int minimumSteps = pluginResolution % 2 == 0 ? 2 : 1;

            // Index into pointsArray; the end of the points stops the walk and leaves the remaining
            // cells at zero.
            int pointIndex = 0;

            bool done = false;
            // The first loop walks leftward columns while the diamond widens, adding two rows per
            // column.
            while (x >= 0 && done == false)
            {
                for (int y = 0; y < minimumSteps && done == false; ++y)
                {
                    if (pointIndex >= pointsArray.Count)
                    {
                        done = true;
                        continue;
                    }

                    discretePointsArray[x + y, rightBound] = pointsArray[pointIndex];
                    ++pointIndex;
                }
                --x;
                --rightBound;
                minimumSteps = minimumSteps + 2;
            }

            // Undoes the last overshoot so the second loop starts on the widest column. Odd sizes
            // also step past it, since the centre column is already filled.
            x = x + 1;
            minimumSteps = minimumSteps - 2;
            if (pluginResolution % 2 == 1)
            {
                // odd case
                minimumSteps = minimumSteps - 2;
                x = x + 1;
            }

            // The second loop walks the remaining columns while the diamond narrows, until it is
            // back at the top row index.
            while (x <= topBound && done == false)
            {
                for (int y = 0; y < minimumSteps && done == false; ++y)
                {
                    if (pointIndex >= pointsArray.Count)
                    {
                        done = true;
                        continue;
                    }

                    discretePointsArray[x + y, rightBound] = pointsArray[pointIndex];
                    ++pointIndex;
                }

                x = x + 1;
                --rightBound;
                minimumSteps = minimumSteps - 2;
            }

            return discretePointsArray;
        }

        /// <summary>
        /// Converts the contents of a two dimensional array to match a new resolution.
        /// The array provided is assumed to be a square, of equal height and width.
        /// </summary>
        /// <param name="dataArray">Array containing the polar values to discretize.</param>
        /// <param name="newResolution">The resolution to convert the provided points array to.</param>
        /// <returns>
        /// A square two dimensional array of byte values.
        /// Each index has the format:
        /// array[y,x] where y will range from (newResolution-1) to 0, and x will range from 0 to (newResolution-1).
        /// </returns>
        private static byte[,] ConvertTwoDimensionalArraySize(byte[,] dataArray, int newResolution)
        {
            var returnArray = new byte[newResolution, newResolution];

            // An array of the same size is returned as is, not copied.
            if (dataArray.GetLength(0) == newResolution)
            {
                //'returnArray' and 'dataArray' are the same resolution
                return dataArray;
            }
            else if (dataArray.GetLength(0) <= newResolution)
            {
                return UpscaleTwoDimensionalArray(dataArray, returnArray);
            }
            else
            {
                return DownscaleTwoDimensionalArray(dataArray, returnArray);
            }
        }

        /// <summary>
        /// Each source cell adds its value, weighted by how much of its area falls in each target
        /// cell. The weights sum to jump squared.
        /// </summary>
        private static byte[,] DownscaleTwoDimensionalArray(byte[,] dataArray, byte[,] returnArray)
        {
            PriroraAssert.Assert(dataArray.GetLength(0) > 0 && returnArray.GetLength(0) > 0, "Incorrect array sizes provided to DownscaleTwoDimensionalArray.");

            //once converted, a single index in the original array corresponds to this many in the new arrray
            double convertedJumpSize = returnArray.GetLength(0) / (double)dataArray.GetLength(0);
            var downsizedArray = new double[returnArray.GetLength(0), returnArray.GetLength(1)];

            for (int y = 0; y < dataArray.GetLength(0); ++y)
            {
                var yIndexStart = y * convertedJumpSize;
                var yIndexEnd = (y + 1) * convertedJumpSize;
                var yFloorStart = (int)Math.Floor(yIndexStart);
                var yFloorEnd = (int)Math.Floor(yIndexEnd);
                var yCeilingStart = (int)Math.Ceiling(yIndexStart);
                var yCeilingEnd = (int)Math.Ceiling(yIndexEnd);

                for (int x = 0; x < dataArray.GetLength(1); ++x)
                {
                    //each index in the original array takes turns in contributing
                    //to indexes in the new array.
                    var xIndexStart = x * convertedJumpSize;
                    var xIndexEnd = (x + 1) * convertedJumpSize;
                    var xFloorStart = (int)Math.Floor(xIndexStart);
                    var xFloorEnd = (int)Math.Floor(xIndexEnd);
                    var xCeilingStart = (int)Math.Ceiling(xIndexStart);
                    var xCeilingEnd = (int)Math.Ceiling(xIndexEnd);

                    //The Y and X values being equal to their ceilings OR their floors (different, but based on same logic) is a special case that avoids floating point errors
                    //In this case, only one index can be contributed to, from the given index in the original array
                    //All of this logic has to do with a given index overlapping with the bounds of another index, but only on one side of the value
                    if (yCeilingStart.Equals(yCeilingEnd) || yFloorStart.Equals(yFloorEnd))
                    {
                        if (xCeilingStart.Equals(xCeilingEnd) || xFloorStart.Equals(xFloorEnd))
                        {
                            downsizedArray[yFloorStart, xFloorStart] += convertedJumpSize * convertedJumpSize * dataArray[y, x];
                        }
                        else
                        {
                            var xOverFloorEnd = xIndexEnd - xCeilingStart;
                            downsizedArray[yFloorStart, xFloorEnd] += xOverFloorEnd * convertedJumpSize * dataArray[y, x];
                            downsizedArray[yFloorStart, xFloorStart] += (convertedJumpSize - xOverFloorEnd) * convertedJumpSize * dataArray[y, x];
                        }
                    }
                    else if (xCeilingStart.Equals(xCeilingEnd) || xFloorStart.Equals(xFloorEnd))
                    {
                        var yOverFloorEnd = yIndexEnd - yCeilingStart;
                        downsizedArray[yFloorEnd, xFloorStart] += yOverFloorEnd * convertedJumpSize * dataArray[y, x];
                        downsizedArray[yFloorStart, xFloorStart] += (convertedJumpSize - yOverFloorEnd) * convertedJumpSize * dataArray[y, x];
                    }
                    else
                    {
                        var yOverFloorEnd = yIndexEnd - yCeilingStart;
                        var xOverFloorEnd = xIndexEnd - xCeilingStart;

                        downsizedArray[yFloorStart, xFloorStart] += (convertedJumpSize - yOverFloorEnd) * (convertedJumpSize - xOverFloorEnd) * dataArray[y, x];
                        downsizedArray[yFloorStart, xFloorEnd] += xOverFloorEnd * (convertedJumpSize - yOverFloorEnd) * dataArray[y, x];
                        downsizedArray[yFloorEnd, xFloorStart] += (convertedJumpSize - xOverFloorEnd) * yOverFloorEnd * dataArray[y, x];
                        downsizedArray[yFloorEnd, xFloorEnd] += xOverFloorEnd * yOverFloorEnd * dataArray[y, x];
                    }
                }
            }
            for (int y = 0; y < downsizedArray.GetLength(0); ++y)
            {
                for (int x = 0; x < downsizedArray.GetLength(1); ++x)
                {
                    // The cast truncates the fraction, and values above 255 wrap.
                    returnArray[y, x] = (byte)downsizedArray[y, x];
                }
            }
            return returnArray;
        }

        /// <summary>
        /// Each target cell pulls from the one to four source cells it overlaps, weighted by the
        /// overlap.
        /// </summary>
        private static byte[,] UpscaleTwoDimensionalArray(byte[,] dataArray, byte[,] returnArray)
        {
            PriroraAssert.Assert(dataArray.GetLength(0) > 0 && returnArray.GetLength(0) > 0, "Incorrect array sizes provided to UpscaleTwoDimensionalArray.");

            //In this case, the end values won't be able to be computed by dividing by the convertedJumpSize so they are calculated seperately
            double convertedOldJumpSize = dataArray.GetLength(0) / (double)returnArray.GetLength(0);
            double convertedNewJumpSize = returnArray.GetLength(0) / (double)dataArray.GetLength(0);
            var upscaledArray = new double[returnArray.GetLength(0), returnArray.GetLength(1)];


            for (int y = 0; y < upscaledArray.GetLength(0); ++y)
            {
                var yIndexStart = y * convertedOldJumpSize;
                var yIndexEnd = (y + 1) * convertedOldJumpSize;
                var yFloorStart = (int)Math.Floor(yIndexStart);
                var yFloorEnd = (int)Math.Floor(yIndexEnd);
                var yCeilingStart = (int)Math.Ceiling(yIndexStart);
                var yCeilingEnd = (int)Math.Ceiling(yIndexEnd);

                for (int x = 0; x < upscaledArray.GetLength(1); ++x)
                {
                    //each index in the original array takes turns in contributing
                    //to indexes in the new array.
                    var xIndexStart = x * convertedOldJumpSize;
                    var xIndexEnd = (x + 1) * convertedOldJumpSize;
                    var xFloorStart = (int)Math.Floor(xIndexStart);
                    var xFloorEnd = (int)Math.Floor(xIndexEnd);
                    var xCeilingStart = (int)Math.Ceiling(xIndexStart);
                    var xCeilingEnd = (int)Math.Ceiling(xIndexEnd);

                    //The Y and X values being equal to their ceilings OR their floors (different, but based on same logic) is a special case that avoids floating point errors
                    //In this case, only one index can be contributed to, from the given index in the original array
                    //All of this logic has to do with a given index overlapping with the bounds of another index, but only on one side of the value
                    if (yCeilingStart.Equals(yCeilingEnd) || yFloorStart.Equals(yFloorEnd))
                    {
                        if (xCeilingStart.Equals(xCeilingEnd) || xFloorStart.Equals(xFloorEnd))
                        {
                            upscaledArray[y, x] += dataArray[yFloorStart, xFloorStart];
                        }
                        else
                        {
                            var xOverFloorEnd = xIndexEnd - xCeilingStart;
                            upscaledArray[y, x] += xOverFloorEnd * convertedNewJumpSize * dataArray[yFloorStart, xFloorEnd];
                            upscaledArray[y, x] += (convertedOldJumpSize - xOverFloorEnd) * convertedNewJumpSize * dataArray[yFloorStart, xFloorStart];
                        }
                    }
                    else if (xCeilingStart.Equals(xCeilingEnd) || xFloorStart.Equals(xFloorEnd))
                    {
                        var yOverFloorEnd = yIndexEnd - yCeilingStart;
                        upscaledArray[y, x] += yOverFloorEnd * convertedNewJumpSize * dataArray[yFloorEnd, xFloorStart];
                        upscaledArray[y, x] += (convertedOldJumpSize - yOverFloorEnd) * convertedNewJumpSize * dataArray[yFloorStart, xFloorStart];
                    }
                    else
                    {
                        var yOverFloorEnd = yIndexEnd - yCeilingStart;
                        var xOverFloorEnd = xIndexEnd - xCeilingStart;

                        upscaledArray[y, x] += (convertedOldJumpSize - yOverFloorEnd) * (convertedOldJumpSize - xOverFloorEnd) * (convertedNewJumpSize * convertedNewJumpSize) * dataArray[yFloorStart, xFloorStart];
                        upscaledArray[y, x] += xOverFloorEnd * (convertedOldJumpSize - yOverFloorEnd) * (convertedNewJumpSize * convertedNewJumpSize) * dataArray[yFloorStart, xFloorEnd];
                        upscaledArray[y, x] += (convertedOldJumpSize - xOverFloorEnd) * yOverFloorEnd * (convertedNewJumpSize * convertedNewJumpSize) * dataArray[yFloorEnd, xFloorStart];
                        upscaledArray[y, x] += xOverFloorEnd * yOverFloorEnd * (convertedNewJumpSize * convertedNewJumpSize) * dataArray[yFloorEnd, xFloorEnd];
                    }

                }
            }

            for (int y = 0; y < upscaledArray.GetLength(0); ++y)
            {
                for (int x = 0; x < upscaledArray.GetLength(1); ++x)
                {
                    // The cast truncates the fraction, and values above 255 wrap.
                    returnArray[y, x] = (byte)upscaledArray[y, x];
                }
            }
            return returnArray;
        }

        /// <summary>
        /// Reads cells in the same diamond order as DiscretizePoints and packs two cells per byte,
        /// first into the low nibble and second into the high nibble.
        /// </summary>
        private static byte[] DiamondFlatten(byte[,] twoDimArray, byte[] returnArray)
        {
            // Checks that the buffer holds at least half the diamond's point count, two points per
            // byte.
            PriroraAssert.Assert(CalculatePointNumber(twoDimArray.GetLength(0)) <= returnArray.Length * 2, "returnArray does not have sufficient capacity in DiamondFlatten");

            int x = twoDimArray.GetLength(0) % 2 == 0 ? twoDimArray.GetLength(0) / 2 - 1 : (twoDimArray.GetLength(0) - 1) / 2;
            int local_x = x;

            //Right bound is the right vertex of the diamond
            int rightBound = twoDimArray.GetLength(0) - 1;

            //Minimum step size is the amount the number of rows jumps by between each new row
            int minimumSteps = twoDimArray.GetLength(0) % 2 == 0 ? 2 : 1;

            int returnArrayIndex = 0;
            bool useLower4Bits = true;

            while (local_x >= 0)
            {
                for (int y = 0; y < minimumSteps; ++y)
                {
                    if(useLower4Bits == true)
                    {
                        // The low nibble assignment clears the byte; only the low 4 bits of the
                        // cell are meant to be used.
                        returnArray[returnArrayIndex] = twoDimArray[local_x + y, rightBound];
                        useLower4Bits = false;
                    }
                    else
                    {
                        // The high nibble is added on top of the low nibble; a low value above 15
                        // would carry into it.
                        returnArray[returnArrayIndex] += (byte)(twoDimArray[local_x + y, rightBound] << 4);
                        useLower4Bits = true;
                        ++returnArrayIndex;
                    }
                }
                local_x--;
                rightBound--;
                minimumSteps = minimumSteps + 2;
            }

            // Same turning step as in DiscretizePoints, so the order matches.
            local_x = local_x + 1;
            minimumSteps = minimumSteps - 2;

            if (twoDimArray.GetLength(0) % 2 == 1)
            {
                //odd case
                minimumSteps = minimumSteps - 2;
                local_x = local_x + 1;
            }

            while (local_x <= x)
            {
                for (int y = 0; y < minimumSteps; ++y)
                {
                    if (useLower4Bits == true)
                    {
                        returnArray[returnArrayIndex] = twoDimArray[local_x + y, rightBound];
                        useLower4Bits = false;
                    }
                    else
                    {
                        returnArray[returnArrayIndex] += (byte)(twoDimArray[local_x + y, rightBound] << 4);
                        useLower4Bits = true;
                        ++returnArrayIndex;
                    }
                }
                local_x = local_x + 1;
                rightBound--;
                minimumSteps = minimumSteps - 2;
            }
            return returnArray;
        }
    }
}
