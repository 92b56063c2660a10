using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The state of the software updater. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum UpdaterState
	{
		[ProtoEnum(Name = "UpdaterState_NotSet")] NotSet = 0,
	}
}
