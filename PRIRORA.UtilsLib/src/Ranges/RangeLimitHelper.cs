using System;

namespace PRIRORA.UtilsLib.Ranges
{
	public static class RangeLimitHelper
	{
		public static T RangeLimit<T>(this T value, T minValue, T maxValue)
			where T : IComparable<T>
		{
			// Checks only the sign of the comparison, so a comparer that returns other negative or positive
			// numbers is clamped as well.
			var result = value.CompareTo(minValue) < 0
				? minValue
				: value.CompareTo(maxValue) > 0
					? maxValue
					: value;
			return result;
		}
	}
}
