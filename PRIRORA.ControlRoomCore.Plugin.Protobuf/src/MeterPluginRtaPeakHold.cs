using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Peak hold of the meter plugin's RTA. Off is PeakHold_Off. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginRtaPeakHold
	{
		[ProtoEnum(Name = "MeterPluginRtaPeakHold_PeakHold_Off")] PeakHold_Off = 0,
		[ProtoEnum(Name = "MeterPluginRtaPeakHold_RtaPerceivedVuOff")] RtaPerceivedVuOff = 1,
		[ProtoEnum(Name = "MeterPluginRtaPeakHold_Off")] Off = PeakHold_Off,
	}
}
