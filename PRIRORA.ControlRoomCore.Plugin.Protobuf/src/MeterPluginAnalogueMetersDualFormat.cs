using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Pair format of the meter plugin's analogue meters. LeftRight is LR. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginAnalogueMetersDualFormat
	{
		[ProtoEnum(Name = "MeterPluginAnalogueMetersDualFormat_LR")] LR = 0,
		[ProtoEnum(Name = "MeterPluginAnalogueMetersDualFormat_MidSide")] MidSide = 1,
		[ProtoEnum(Name = "MeterPluginAnalogueMetersDualFormat_Off")] Off = 2,
		[ProtoEnum(Name = "MeterPluginAnalogueMetersDualFormat_LeftRight")] LeftRight = LR,
	}
}
