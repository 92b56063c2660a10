using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Source of the meter plugin's RTA. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginRtaSource
	{
		[ProtoEnum(Name = "MeterPluginRtaSource_LplusR")] LplusR = 0,
	}
}
