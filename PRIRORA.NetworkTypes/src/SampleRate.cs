using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The audio sample rate. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum SampleRate
	{
		[ProtoEnum(Name = "SampleRate_NotSet")] NotSet = 0,
	}
}
