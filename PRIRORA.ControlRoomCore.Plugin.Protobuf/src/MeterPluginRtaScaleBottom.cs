using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Bottom of the meter plugin's RTA scale. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginRtaScaleBottom
	{
		[ProtoEnum(Name = "MeterPluginRtaScaleBottom_Minus10dB")] Minus10dB = 0,
		[ProtoEnum(Name = "MeterPluginRtaScaleBottom_Min62")] Min62 = 1,
		[ProtoEnum(Name = "MeterPluginRtaScaleBottom_MeterPluginRtaScaleBottom1_5")] MeterPluginRtaScaleBottom1_5 = 2,
	}
}
