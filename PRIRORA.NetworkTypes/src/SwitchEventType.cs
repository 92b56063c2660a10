using ProtoBuf;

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
		[ProtoEnum(Name = "SwitchEventType_Press")] Press = 0,
		[ProtoEnum(Name = "SwitchEventType_Release")] Release = 1,
		[ProtoEnum(Name = "SwitchEventType_SwitchedOn")] SwitchedOn = 2,
		[ProtoEnum(Name = "SwitchEventType_SwitchedOff")] SwitchedOff = 3,
		[ProtoEnum(Name = "SwitchEventType_Switch")] Switch = 4,
		[ProtoEnum(Name = "SwitchEventType_IncrementStarted")] IncrementStarted = 5,
		[ProtoEnum(Name = "SwitchEventType_IncrementContinued")] IncrementContinued = 6,
		[ProtoEnum(Name = "SwitchEventType_NotSet")] NotSet = 7,
		[ProtoEnum(Name = "SwitchEventType_Pressed")] Pressed = Press,
		[ProtoEnum(Name = "SwitchEventType_ButtonPressed")] ButtonPressed = Press,
		[ProtoEnum(Name = "SwitchEventType_Down")] Down = Press,
		[ProtoEnum(Name = "SwitchEventType_SwDown")] SwDown = Press,
		[ProtoEnum(Name = "SwitchEventType_PushTouched")] PushTouched = Press,
		[ProtoEnum(Name = "SwitchEventType_MomentaryPress")] MomentaryPress = Press,
		[ProtoEnum(Name = "SwitchEventType_ValuePushed")] ValuePushed = Press,
		[ProtoEnum(Name = "SwitchEventType_Released")] Released = Release,
		[ProtoEnum(Name = "SwitchEventType_Up")] Up = Release,
		[ProtoEnum(Name = "SwitchEventType_SwUp")] SwUp = Release,
		[ProtoEnum(Name = "SwitchEventType_PushReleased")] PushReleased = Release,
		[ProtoEnum(Name = "SwitchEventType_MomentaryRelease")] MomentaryRelease = Release,
		[ProtoEnum(Name = "SwitchEventType_ValueReleased")] ValueReleased = Release,
		[ProtoEnum(Name = "SwitchEventType_On")] On = SwitchedOn,
		[ProtoEnum(Name = "SwitchEventType_GetOn")] GetOn = SwitchedOn,
		[ProtoEnum(Name = "SwitchEventType_SwitchForcedOn")] SwitchForcedOn = SwitchedOn,
		[ProtoEnum(Name = "SwitchEventType_SetToNormallyClosed")] SetToNormallyClosed = SwitchedOn,
		[ProtoEnum(Name = "SwitchEventType_Off")] Off = SwitchedOff,
		[ProtoEnum(Name = "SwitchEventType_GetOff")] GetOff = SwitchedOff,
		[ProtoEnum(Name = "SwitchEventType_SwitchForcedOff")] SwitchForcedOff = SwitchedOff,
		[ProtoEnum(Name = "SwitchEventType_SetToNormallyOpen")] SetToNormallyOpen = SwitchedOff,
		[ProtoEnum(Name = "SwitchEventType_Flip")] Flip = Switch,
	}
}
