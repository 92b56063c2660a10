using System;

namespace PRIRORA.UtilsLib.Ranges
{
	public static class RangeLimitHelper
	{
		public static T RangeLimit<T>(this T value, T minValue, T maxValue)
			where T : IComparable<T>
		{
			// Checks for exactly -1 and 1, so a comparer that returns other negative or positive
			// numbers would not be clamped.
			var result = value.CompareTo(minValue) == -1
				? minValue
				: value.CompareTo(maxValue) == 1
					? maxValue
					: value;
			return result;
		}
	}
}
