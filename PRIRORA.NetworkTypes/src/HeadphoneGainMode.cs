using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The gain mode of the headphone output. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum HeadphoneGainMode
	{
		[ProtoEnum(Name = "HeadphoneGainMode_NotSet")] NotSet = 0,
	}
}
