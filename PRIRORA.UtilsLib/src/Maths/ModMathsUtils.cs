/*
 * Shifts negative remainders up by the divisor, so -1 mod 3 gives 2.
 */
namespace PRIRORA.UtilsLib.Maths
{
	public static class ModMathsUtils
	{
		public static double PositiveMod(this double dividend, double divisor)
		{
			double result = dividend % divisor;
			if (result < 0) result += divisor;
			return result;
		}
	}
}
