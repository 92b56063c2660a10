namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Release of the bus compressor. The member names are unique in the schema as they stand, so they carry no ProtoEnum name.
	/// </summary>
	public enum PluginBusCompRelease
	{
		BusCompReleaseNotSet = 0,
	}
}
