namespace PRIRORA.NetworkTypes.Enums.NucleusXGraphics
{
	/// <summary>
	/// The meter plugin page a NucleusX large screen shows, sent to the tile as the meter plugin layout's sub-mode. Manual shows no meters.
	/// </summary>
	public enum NcGraphicsMeterPluginLayoutSubMode
	{
		Manual = 0,
		DigitalMeter = 1,
		AnalogueMeter = 2,
		RtaMeter = 3,
	}
}
