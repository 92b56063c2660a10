using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// View of the meter plugin. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPlugin360View
	{
		[ProtoEnum(Name = "MeterPlugin360View_Overview")] Overview = 0,
	}
}
