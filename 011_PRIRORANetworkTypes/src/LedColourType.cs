namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The colour an LED or display element is lit in. The number is the palette index sent to tiles.
	/// None and NoColour are the same.
	/// </summary>
	public enum LedColourType : byte
	{
		Off = 0,
		White = 1,
		Red = 2,
		Green = 3,
		Blue = 4,
		Cyan = 5,
		Magenta = 6,
		Yellow = 7,
		Orange = 8,
		Grey = 9,
		Black = 10,
		Limey = 11,
		DirtyWhite = 12,
		DodgerBlue = 13,
		AppleGreen = 14,
		LightGreen = 15,
		DarkSeaGreen = 16,
		GreenishYellow = 17,
		DarkGray = 18,
		UnLit = 19,
		LED_ALL_OFF = 20,
		Default = 21,
		Auto = 22,
		None = 23,
		OnlyUsedForFunctionButtons = 24,
		Achromatic = 25,
		NoColour = None,
	}
}
