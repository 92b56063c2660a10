/*
 * Converts LedColourType values into two other colour forms using two static lookup tables: a
 * 16-bit RGB565 word for drawing and a BacklightColour for backlit controls. The two tables cover
 * different sets of colours, so the two conversions handle a missing entry differently.
 */
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
	public static class LedColourTypeHelper
	{
		/// <summary>
		/// TryGetValue lets colours absent from the backlight table, such as Green, Orange, Grey,
		/// Off or UnLit, come back as BacklightColour.Off instead of throwing.
		/// </summary>
		public static BacklightColour GetBacklightColourFromLedColourType(this LedColourType colour)
		{
			if (s_ledColourToBacklightColour.TryGetValue(colour, out var colour2))
			{
				return colour2;
			}
			return BacklightColour.Off;
		}

		/// <summary>
		/// Uses the dictionary indexer, so a colour missing from s_rgb565Colours throws
		/// KeyNotFoundException rather than falling back.
		/// </summary>
		public static ushort ToRgb565(this LedColourType ledColour) => s_rgb565Colours[ledColour];

		/// <summary>
		/// RGB565 packs a colour into 16 bits: 5 bits red, 6 bits green, 5 bits blue, from high
		/// bits to low.
		/// </summary>
		private static readonly Dictionary<LedColourType, ushort> s_rgb565Colours = new Dictionary<LedColourType, ushort> {
			{ LedColourType.Black, 0x0000 },
			{ LedColourType.White, 0xFFFF },
			{ LedColourType.Red, 0xF800 },
			{ LedColourType.Limey, 0x07E0 },
			{ LedColourType.Blue, 0x001F },
			{ LedColourType.Cyan, 0x6FFF },
			{ LedColourType.Magenta, 0xF39E },
			{ LedColourType.Yellow, 0xF7C2 },
			{ LedColourType.DirtyWhite, 0xF4EA},
			{ LedColourType.DodgerBlue, 0xAB3E},
			{ LedColourType.AppleGreen, 0x9FD9},
			{ LedColourType.LightGreen, 0xFC58},
			{ LedColourType.DarkSeaGreen, 0x9CFF},
			{ LedColourType.GreenishYellow, 0x0000},
			{ LedColourType.Off, 0x0000 },
			{ LedColourType.UnLit, 0x0000 },
			{ LedColourType.LED_ALL_OFF, 0x0000 },
			{ LedColourType.Green, 0x07E0 },
			{ LedColourType.Orange, 0xFD20 },
			{ LedColourType.Grey, 0x8410 },
			{ LedColourType.DarkGray, 0x2104 },
		};

		/// <summary>
		/// Lists only the colours that have a backlight equivalent; the off and grey types are left
		/// out and reach Off through the fallback.
		/// </summary>
		private static readonly Dictionary<LedColourType, BacklightColour> s_ledColourToBacklightColour = new Dictionary<LedColourType, BacklightColour> {
			{ LedColourType.Black, BacklightColour.Off },
			{ LedColourType.White, BacklightColour.White },
			{ LedColourType.Red, BacklightColour.Red },
			{ LedColourType.Limey, BacklightColour.Green },
			{ LedColourType.Blue, BacklightColour.Blue },
			{ LedColourType.Cyan, BacklightColour.Cyan },
			{ LedColourType.Magenta, BacklightColour.Magenta },
			{ LedColourType.Yellow, BacklightColour.Yellow },
			{ LedColourType.DirtyWhite, BacklightColour.DirtyWhite },
			{ LedColourType.DodgerBlue, BacklightColour.DodgerBlue },
			{ LedColourType.AppleGreen, BacklightColour.AppleGreen },
			{ LedColourType.LightGreen, BacklightColour.LightGreen },
			{ LedColourType.DarkSeaGreen, BacklightColour.DarkSeaGreen },
			{ LedColourType.GreenishYellow, BacklightColour.GreenishYellow },
		};
	}
}
