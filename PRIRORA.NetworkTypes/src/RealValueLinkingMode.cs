namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// How a real input moves the functions linked to the one it reaches: Normal keeps each linked
	/// function's own offset or factor; Force sets them all to the input value.
	/// </summary>
	public enum RealValueLinkingMode
	{
		Normal = 0,
		Force = 1,
	}
}
