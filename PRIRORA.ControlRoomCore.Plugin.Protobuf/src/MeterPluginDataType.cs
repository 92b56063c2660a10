namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Kind of data the meter plugin sends. The member names are unique in the schema as they stand, so they carry no ProtoEnum name.
	/// </summary>
	public enum MeterPluginDataType
	{
		MeterPluginDataTypeNotSet = 0,
	}
}
