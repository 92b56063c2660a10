namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A touch-sensitive control touched or released. TouchedOn is Touch, TouchedOff is Release.
	/// </summary>
	public enum TouchEventType
	{
		Touch = 0,
		Release = 1,
		TouchedOn = Touch,
		TouchedOff = Release,
	}
}
