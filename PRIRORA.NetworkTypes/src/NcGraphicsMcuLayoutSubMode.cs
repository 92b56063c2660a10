namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The layout a NucleusX screen uses under an MCU layer, sent to the tile as the MCU layout's sub-mode.
	/// </summary>
	public enum NcGraphicsMcuLayoutSubMode
	{
		Idle = 0,
		Normal = 1,
	}
}
