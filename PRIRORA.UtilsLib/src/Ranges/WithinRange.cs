/*
 * Tests whether an int lies in the inclusive range start..end.
 */
namespace PRIRORA.UtilsLib.Ranges
{
	public static class WithinRange
	{
		public static bool IsWithinRange(this int value, int start, int end)
		{
			return (value >= start && value <= end);
		}
	}
}
