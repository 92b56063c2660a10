namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Ratio of the bus compressor. The member names are unique in the schema as they stand, so they carry no ProtoEnum name.
	/// </summary>
	public enum PluginBusCompRatio
	{
		BusCompRatioNotSet = 0,
	}
}
