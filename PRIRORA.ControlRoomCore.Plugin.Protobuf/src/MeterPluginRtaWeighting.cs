using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Weighting of the meter plugin's RTA. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginRtaWeighting
	{
		[ProtoEnum(Name = "MeterPluginRtaWeighting_None")] None = 0,
	}
}
