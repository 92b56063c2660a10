using System.Diagnostics;

namespace PRIRORA.UtilsLib
{
	public static class StopwatchHelperFunctions
	{
		public static double TimestampTicksToMilliseconds(this long timestampTicks)
		{
			return timestampTicks * 1000.0 / Stopwatch.Frequency;
		}

		public static double MillisecondsSinceTimestamp(this long timestamp)
		{
			return TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - timestamp);
		}
	}
}
