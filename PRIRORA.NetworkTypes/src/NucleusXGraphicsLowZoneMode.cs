namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// What the low zone of a NucleusX strip shows; with the function's bar display mode it gives the tile's low zone mode (NcUf8GraphicsLowZoneModeHelpers). Off is None.
	/// </summary>
	public enum NucleusXGraphicsLowZoneMode
	{
		None = 0,
		Bar = 1,
		BarText = 2,
		Text = 3,
		AutoStatus = 4,
		MeterPluginCentredText = 5,
		MeterPluginParamAndValueText = 6,
		SingleCentredTextString = 7,
		Off = None,
	}
}
