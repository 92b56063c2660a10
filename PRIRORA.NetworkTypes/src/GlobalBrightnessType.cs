using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The brightness level of a tile's lights. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum GlobalBrightnessType
	{
		[ProtoEnum(Name = "GlobalBrightnessType_Full")] Full = 0,
		[ProtoEnum(Name = "GlobalBrightnessType_High")] High = 1,
		[ProtoEnum(Name = "GlobalBrightnessType_Normal")] Normal = 2,
		[ProtoEnum(Name = "GlobalBrightnessType_Low")] Low = 3,
		[ProtoEnum(Name = "GlobalBrightnessType_Dim")] Dim = 4,
	}
}
