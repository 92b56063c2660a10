using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Peak hold of the meter plugin's analogue meters. Off and PeaksOff are PeakHold_Off. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginAnalogueMetersPeakHold
	{
		[ProtoEnum(Name = "MeterPluginAnalogueMetersPeakHold_PeakHold_Off")] PeakHold_Off = 0,
		[ProtoEnum(Name = "MeterPluginAnalogueMetersPeakHold_Off")] Off = PeakHold_Off,
		[ProtoEnum(Name = "MeterPluginAnalogueMetersPeakHold_PeaksOff")] PeaksOff = PeakHold_Off,
	}
}
