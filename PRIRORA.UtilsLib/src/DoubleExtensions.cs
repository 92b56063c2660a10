/*
 * Compares doubles within an inclusive absolute tolerance, so 0.1 + 0.2 counts as equal to 0.3.
 */
using System;

namespace PRIRORA.UtilsLib
{
	public static class DoubleExtensions
	{
		public const double DefaultTolerance = 1e-9;

		public static bool ApproximatelyEquals(this double value, double other, double tolerance = DefaultTolerance)
		{
			return Math.Abs(value - other) <= tolerance;
		}
	}
}
