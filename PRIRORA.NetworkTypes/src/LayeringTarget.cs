using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// What a layer applies to. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum LayeringTarget
	{
		[ProtoEnum(Name = "LayeringTarget_NotSet")] NotSet = 0,
	}
}
