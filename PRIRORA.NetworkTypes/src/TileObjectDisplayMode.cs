using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// How a tile shows an object. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum TileObjectDisplayMode
	{
		[ProtoEnum(Name = "TileObjectDisplayMode_Hidden")] Hidden = 0,
	}
}
