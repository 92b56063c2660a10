namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// How a value range is scaled.
	/// </summary>
	public enum ScaleType
	{
		Linear = 0,
		Logarithmic = 1,
		Cliffs = 2,
	}
}
