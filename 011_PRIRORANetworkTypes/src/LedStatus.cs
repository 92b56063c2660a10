namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The state of an LED. LedOff and OFF are Off; LedOn and ON are On.
	/// </summary>
	public enum LedStatus
	{
		Off = 0,
		On = 1,
		Flash = 2,
		FlashFast = 3,
		Pulse = 4,
		PulseFast = 5,
		Dim = 6,
		DimOn = 7,
		LampFlash = 8,
		Flashing = 9,
		NoChange = 10,
		LedOff = Off,
		OFF = Off,
		LedOn = On,
		ON = On,
	}
}
