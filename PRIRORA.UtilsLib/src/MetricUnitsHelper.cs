/*
 * Formats numbers with metric prefixes by scaling in steps of 1000, or 1024 for bytes, and picking
 * the matching prefix from one shared table. Output is written with the invariant culture.
 */
using System;
using System.Globalization;

namespace PRIRORA.UtilsLib
{
	public static class MetricUnitsHelper
	{
		public static string ToPrefixedUnits(double value, string units = "", string formatString = "0.###")
		{
			int requiredPrefixIndex = s_unprefixedIndex;
			// Zero skips scaling down. For example, 0.0025 is multiplied once to 2.5 and the index
			// moves to "m", giving "2.5m" plus the units.
			while ((requiredPrefixIndex > 0) && (value != 0) && (Math.Abs(value) < 1))
			{
				requiredPrefixIndex--;
				value *= 1000;
			}
			// Large values scale down until under 1000 or the last prefix is reached, so 1500000
			// becomes "1.5M".
			while ((requiredPrefixIndex < s_unitPrefixes.Length - 1) && (Math.Abs(value) >= 1000))
			{
				requiredPrefixIndex++;
				value /= 1000;
			}

			return value.ToString(formatString, CultureInfo.InvariantCulture) + s_unitPrefixes[requiredPrefixIndex] + units;
		}

		public static string ToPrefixedBytes(long bytes, string formatString = "0.###")
		{
			int unitPrefixIndex = s_unprefixedIndex;
			double value = bytes;
			while ((Math.Abs(value) >= 1024) && (unitPrefixIndex < s_unitPrefixes.Length))
			{
				unitPrefixIndex++;
				value /= 1024;
			}

			return value.ToString(formatString, CultureInfo.InvariantCulture) + s_unitPrefixes[unitPrefixIndex] + "B";
		}

		private static readonly string[] s_unitPrefixes = { "p", "n", "u", "m", string.Empty, "k", "M", "G", "T", "P", "E" };
		/// <summary>
		/// Position of the empty prefix, where both methods start scaling.
		/// </summary>
		private static readonly int s_unprefixedIndex = Array.IndexOf(s_unitPrefixes, string.Empty);
	}
}
