namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Attack of the bus compressor. The member names are unique in the schema as they stand, so they carry no ProtoEnum name.
	/// </summary>
	public enum PluginBusCompAttack
	{
		BusCompAttackNotSet = 0,
	}
}
