using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Top of the meter plugin's RTA scale. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginRtaScaleTop
	{
		[ProtoEnum(Name = "MeterPluginRtaScaleTop_ScaleTop_0dB")] ScaleTop_0dB = 0,
		[ProtoEnum(Name = "MeterPluginRtaScaleTop_N20")] N20 = 1,
	}
}
