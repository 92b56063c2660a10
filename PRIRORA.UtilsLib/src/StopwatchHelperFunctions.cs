/*
 * Converts Stopwatch timestamp differences to milliseconds: at a frequency of 10,000,000 ticks per
 * second, 25,000 ticks gives 2.5 ms.
 */
using System.Diagnostics;

namespace PRIRORA.UtilsLib
{
	public static class StopwatchHelperFunctions
	{
		public static float TimestampTicksToMilliseconds(this long timestampTicks)
		{
			return (float)(timestampTicks * 1000.0 / Stopwatch.Frequency);
		}

		public static float MillisecondsSinceTimestamp(this long timestamp)
		{
			return TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - timestamp);
		}
	}
}
