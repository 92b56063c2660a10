namespace PRIRORA.NetworkTypes.Constants
{
	/// <summary>
	/// Real values with a meaning of their own.
	/// </summary>
	public static class RealValueConstants
	{
		/// <summary>
		/// Values from here up stand for "for ever" (an infinite hold, say).
		/// </summary>
		public const double PseudoInfinity = 1e12;

		public static bool IsPseudoInfinity(double value) => value >= PseudoInfinity;
	}
}
