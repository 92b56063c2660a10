using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Release of the 4K B compressor. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum Plugin4kBCompRelease
	{
		[ProtoEnum(Name = "Plugin4kBCompRelease_Release_Ds")] Release_Ds = 0,
	}
}
