using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The source of the audio loopback. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum LoopbackSource
	{
		[ProtoEnum(Name = "LoopbackSource_NotSet")] NotSet = 0,
	}
}
