using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// What a user key is assigned to. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum UserKeyAssignment
	{
		[ProtoEnum(Name = "UserKeyAssignment_NotSet")] NotSet = 0,
	}
}
