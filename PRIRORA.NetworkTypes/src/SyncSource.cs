using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The source the audio clock syncs to. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum SyncSource
	{
		[ProtoEnum(Name = "SyncSource_NotSet")] NotSet = 0,
	}
}
