namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The layout a NucleusX screen uses under a plugin layer, sent to the tile as the plugin layout's sub-mode.
	/// </summary>
	public enum NcGraphicsPluginLayoutSubMode
	{
		Idle = 0,
		Plugin = 1,
		ChannelStrip = 2,
		BusComp = 3,
		Compressor = 4,
	}
}
