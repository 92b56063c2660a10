using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Scale of the meter plugin's digital meters. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginDigitalMetersType
	{
		[ProtoEnum(Name = "MeterPluginDigitalMetersType_DbNonLinear")] DbNonLinear = 0,
	}
}
