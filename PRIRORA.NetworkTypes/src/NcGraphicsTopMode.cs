namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// What a NucleusX screen shows in its top zone; the numbers are the tile's top modes (EvratixDisplay.NcGraphicsObjectTopMode): Normal shows the top string.
	/// </summary>
	public enum NcGraphicsTopMode
	{
		Off = 0,
		Normal = 3,
	}
}
