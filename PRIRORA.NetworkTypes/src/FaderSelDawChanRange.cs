using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The DAW channel range the fader select covers. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum FaderSelDawChanRange
	{
		[ProtoEnum(Name = "FaderSelDawChanRange_NotSet")] NotSet = 0,
	}
}
