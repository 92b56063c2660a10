using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Ratio of the 4K B compressor. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum Plugin4kBCompRatio
	{
		[ProtoEnum(Name = "Plugin4kBCompRatio_Ratio_Out")] Ratio_Out = 0,
	}
}
