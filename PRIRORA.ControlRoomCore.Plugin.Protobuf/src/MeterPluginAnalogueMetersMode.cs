using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Mode of the meter plugin's analogue meters. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginAnalogueMetersMode
	{
		[ProtoEnum(Name = "MeterPluginAnalogueMetersMode_VU")] VU = 0,
	}
}
