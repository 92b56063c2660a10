namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// How a meter shows overloads: not at all, held for the overload hold time, or held until
	/// reset by a press.
	/// </summary>
	public enum MeterOverloadDisplayMode
	{
		None = 0,
		Held = 1,
		SustainedResetOnPress = 2,
	}
}
