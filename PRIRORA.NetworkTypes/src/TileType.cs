using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The kind of a control tile. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum TileType
	{
		[ProtoEnum(Name = "TileType_Unknown")] Unknown = 0,
		[ProtoEnum(Name = "TileType_PRIRORA2")] PRIRORA2 = 1,
		[ProtoEnum(Name = "TileType_PRIRORA12")] PRIRORA12 = 2,
		[ProtoEnum(Name = "TileType_PRIRORA12V2")] PRIRORA12V2 = 3,
		[ProtoEnum(Name = "TileType_PRIRORA12V2Mx")] PRIRORA12V2Mx = 4,
	}
}
