using System.Collections.Concurrent;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The range of regulars a regularity has (for example PerChan 1 to the number of channels).
	/// The part that owns a regularity sets its range; a regularity with no range set takes any
	/// regular from 0 up.
	/// </summary>
	public static class AssignerRegularityHelper
	{
		private static readonly ConcurrentDictionary<AssignerRegularity, (int Min, int Max)> s_ranges = new ConcurrentDictionary<AssignerRegularity, (int Min, int Max)>();

		public static void SetRange(AssignerRegularity regularity, int min, int max)
		{
			s_ranges[regularity] = (min, max);
		}

		public static int Min(this AssignerRegularity regularity) => s_ranges.TryGetValue(regularity, out var range) ? range.Min : 0;

		public static int Max(this AssignerRegularity regularity) => s_ranges.TryGetValue(regularity, out var range) ? range.Max : int.MaxValue;
	}
}
