namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// What a switch reports. Names that mean the same event have the same value: Pressed,
	/// ButtonPressed, Down, SwDown, PushTouched, MomentaryPress and ValuePushed are Press; Released, Up,
	/// SwUp, PushReleased, MomentaryRelease and ValueReleased are Release; On, GetOn, SwitchForcedOn and
	/// SetToNormallyClosed are SwitchedOn; Off, GetOff, SwitchForcedOff and SetToNormallyOpen are
	/// SwitchedOff; Flip is Switch (toggle). NotSet is no event yet.
	/// </summary>
	public enum SwitchEventType
	{
		Press = 0,
		Release = 1,
		SwitchedOn = 2,
		SwitchedOff = 3,
		Switch = 4,
		IncrementStarted = 5,
		IncrementContinued = 6,
		NotSet = 7,
		Pressed = Press,
		ButtonPressed = Press,
		Down = Press,
		SwDown = Press,
		PushTouched = Press,
		MomentaryPress = Press,
		ValuePushed = Press,
		Released = Release,
		Up = Release,
		SwUp = Release,
		PushReleased = Release,
		MomentaryRelease = Release,
		ValueReleased = Release,
		On = SwitchedOn,
		GetOn = SwitchedOn,
		SwitchForcedOn = SwitchedOn,
		SetToNormallyClosed = SwitchedOn,
		Off = SwitchedOff,
		GetOff = SwitchedOff,
		SwitchForcedOff = SwitchedOff,
		SetToNormallyOpen = SwitchedOff,
		Flip = Switch,
	}
}
