namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The layout a NucleusX screen uses under a HUI layer, sent to the tile as the HUI layout's sub-mode.
	/// </summary>
	public enum NcGraphicsHuiLayoutSubMode
	{
		Idle = 0,
		Normal = 1,
	}
}
