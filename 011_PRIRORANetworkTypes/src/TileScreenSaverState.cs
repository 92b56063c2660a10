namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Whether a tile's screens show the screen saver.
	/// </summary>
	public enum TileScreenSaverState
	{
		ScreenSaverInactive = 0,
		ScreenSaverActive = 1,
	}
}
