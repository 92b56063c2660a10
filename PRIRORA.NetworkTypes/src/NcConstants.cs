namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Sizes shared by the NucleusX screens.
	/// </summary>
	public static class NcConstants
	{
		/// <summary>
		/// Strips (top buttons, low zones, bars) on one NucleusX large screen.
		/// </summary>
		public const int MAX_NUM_BAR_VALUES = 4;
	}
}
