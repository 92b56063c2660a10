namespace PRIRORA.NetworkTypes
{
	public static class MeterOverloadDisplayModeHelpers
	{
		public static bool AnyOverloadDisplayRequired(MeterOverloadDisplayMode mode) => mode != MeterOverloadDisplayMode.None;

		/// <summary>
		/// Modes that hold an overload until it is reset show the infinitely held overload.
		/// </summary>
		public static bool OverloadDisplayPreferInfiniteHold(MeterOverloadDisplayMode mode) => mode == MeterOverloadDisplayMode.SustainedResetOnPress;
	}
}
