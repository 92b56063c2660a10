using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The kind of function a soft key runs. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum SoftKeyFunctionType
	{
		[ProtoEnum(Name = "SoftKeyFunctionType_NotSet")] NotSet = 0,
	}
}
