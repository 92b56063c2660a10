/*
 * Palette of LED and display colours as byte values. Tiles and stored protobuf data both carry the
 * number, so renumbering a member changes what existing data means. Any new member must fit in a
 * byte (0 to 255). The only alias is NoColour, which shares its number with None; every other name
 * has a number of its own.
 */
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The colour an LED or display element is lit in. The number is the palette index sent to tiles.
	/// None and NoColour are the same.
	/// </summary>
	public enum LedColourType : byte
	{
		/// <summary>
		/// Off is 0 and so equals default(LedColourType). LedValueEventArgs.Create reads that as
		/// "no colour given": a plain On, Off or Flash with Off colours returns a shared instance.
		/// </summary>
		[ProtoEnum(Name = "LedColourType_Off")] Off = 0,
		[ProtoEnum(Name = "LedColourType_White")] White = 1,
		[ProtoEnum(Name = "LedColourType_Red")] Red = 2,
		[ProtoEnum(Name = "LedColourType_Green")] Green = 3,
		[ProtoEnum(Name = "LedColourType_Blue")] Blue = 4,
		[ProtoEnum(Name = "LedColourType_Cyan")] Cyan = 5,
		[ProtoEnum(Name = "LedColourType_Magenta")] Magenta = 6,
		[ProtoEnum(Name = "LedColourType_Yellow")] Yellow = 7,
		[ProtoEnum(Name = "LedColourType_Orange")] Orange = 8,
		[ProtoEnum(Name = "LedColourType_Grey")] Grey = 9,
		[ProtoEnum(Name = "LedColourType_Black")] Black = 10,
		[ProtoEnum(Name = "LedColourType_Limey")] Limey = 11,
		[ProtoEnum(Name = "LedColourType_DirtyWhite")] DirtyWhite = 12,
		[ProtoEnum(Name = "LedColourType_DodgerBlue")] DodgerBlue = 13,
		[ProtoEnum(Name = "LedColourType_AppleGreen")] AppleGreen = 14,
		[ProtoEnum(Name = "LedColourType_LightGreen")] LightGreen = 15,
		[ProtoEnum(Name = "LedColourType_DarkSeaGreen")] DarkSeaGreen = 16,
		[ProtoEnum(Name = "LedColourType_GreenishYellow")] GreenishYellow = 17,
		[ProtoEnum(Name = "LedColourType_DarkGray")] DarkGray = 18,
		[ProtoEnum(Name = "LedColourType_UnLit")] UnLit = 19,
		[ProtoEnum(Name = "LedColourType_LED_ALL_OFF")] LED_ALL_OFF = 20,
		[ProtoEnum(Name = "LedColourType_Default")] Default = 21,
		[ProtoEnum(Name = "LedColourType_Auto")] Auto = 22,
		/// <summary>
		/// None is a colour value distinct from Off (0), so it does not count as the default in
		/// LedValueEventArgs.Create.
		/// </summary>
		[ProtoEnum(Name = "LedColourType_None")] None = 23,
		[ProtoEnum(Name = "LedColourType_OnlyUsedForFunctionButtons")] OnlyUsedForFunctionButtons = 24,
		[ProtoEnum(Name = "LedColourType_Achromatic")] Achromatic = 25,
		/// <summary>
		/// The alias has its own protobuf name but no number of its own. ToString on 23 may print
		/// None or NoColour, so compare values, not names.
		/// </summary>
		[ProtoEnum(Name = "LedColourType_NoColour")] NoColour = None,
	}
}
