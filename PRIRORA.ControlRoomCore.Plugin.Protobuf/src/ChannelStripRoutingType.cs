namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Order of the channel strip's processing. The member names are unique in the schema as they stand, so they carry no ProtoEnum name.
	/// </summary>
	public enum ChannelStripRoutingType
	{
		ChannelStripRoutingNone = 0,
	}
}
