/*
 * Wraps an int into the inclusive range lowerBound..upperBound, so Wrap(-1, 0, 9) gives 9.
 */
namespace PRIRORA.UtilsLib.Ranges
{
	public static class RangeWrap
	{
		public static int Wrap(int x, int lowerBound, int upperBound)
		{
			var rangeSize = upperBound - lowerBound + 1;

			if (x < lowerBound)
				x += (rangeSize * ((lowerBound - x) / rangeSize + 1));

			return lowerBound + (x - lowerBound) % rangeSize;
		}
	}
}
