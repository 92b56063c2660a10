using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// VU offset of the meter plugin's analogue meters. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginAnalogueMetersVUOffset
	{
		[ProtoEnum(Name = "MeterPluginAnalogueMetersVUOffset_Minus4")] Minus4 = 0,
	}
}
