namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Where meter values come from; each domain has one store of meter slots.
	/// </summary>
	public enum MeterDomain
	{
		Dsp = 0,
		Daw = 1,
	}
}
