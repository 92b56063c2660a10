using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// The RTA band whose readout is shown; bands count from 1, 0 is none. Off is NoSelectedBand. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginRtaSelectedBand
	{
		[ProtoEnum(Name = "MeterPluginRtaSelectedBand_NoSelectedBand")] NoSelectedBand = 0,
		[ProtoEnum(Name = "MeterPluginRtaSelectedBand_Off")] Off = NoSelectedBand,
	}
}
