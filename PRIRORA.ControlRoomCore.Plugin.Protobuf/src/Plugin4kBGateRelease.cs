using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Release of the 4K B gate. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum Plugin4kBGateRelease
	{
		[ProtoEnum(Name = "Plugin4kBGateRelease_Release_0_1")] Release_0_1 = 0,
	}
}
