namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// What part of a format a metered source is: a main channel, a sub (LFE) channel, or a leg
	/// metered as a plain dB value.
	/// </summary>
	public enum FormatComponentType
	{
		Primary = 0,
		SubComponent = 1,
		DbValue = 2,
	}
}
