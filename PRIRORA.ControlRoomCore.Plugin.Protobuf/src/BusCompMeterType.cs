namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Meter shown by the bus compressor. The member names are unique in the schema as they stand, so they carry no ProtoEnum name.
	/// </summary>
	public enum BusCompMeterType
	{
		BusCompMeterTypeNotSet = 0,
	}
}
