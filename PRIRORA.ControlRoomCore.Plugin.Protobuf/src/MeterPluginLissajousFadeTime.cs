using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Fade time of the meter plugin's Lissajous display. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginLissajousFadeTime
	{
		[ProtoEnum(Name = "MeterPluginLissajousFadeTime_FadeTime_0s")] FadeTime_0s = 0,
	}
}
