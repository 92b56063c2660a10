namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// How sensitive a fader's touch sensing is calibrated; the value is the byte sent to the tile.
	/// </summary>
	public enum FaderTouchSensitivityMode : byte
	{
		Standard = 0,
		FastMode = 1,
		LineMode = 2,
	}
}
