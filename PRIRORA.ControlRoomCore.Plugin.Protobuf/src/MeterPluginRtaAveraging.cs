using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Averaging of the meter plugin's RTA. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginRtaAveraging
	{
		[ProtoEnum(Name = "MeterPluginRtaAveraging_RealTime")] RealTime = 0,
	}
}
