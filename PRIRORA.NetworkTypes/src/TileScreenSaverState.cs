using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Whether a tile's screens show the screen saver. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum TileScreenSaverState
	{
		[ProtoEnum(Name = "TileScreenSaverState_ScreenSaverInactive")] ScreenSaverInactive = 0,
		[ProtoEnum(Name = "TileScreenSaverState_ScreenSaverActive")] ScreenSaverActive = 1,
	}
}
