namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Meter shown by the channel strip. The member names are unique in the schema as they stand, so they carry no ProtoEnum name.
	/// </summary>
	public enum ChannelStripMeterType
	{
		ChannelStripMeterTypeNotSet = 0,
	}
}
