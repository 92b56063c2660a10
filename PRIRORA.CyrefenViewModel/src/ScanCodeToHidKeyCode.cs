/*
 * Looks keys up in one table that holds, per key, its HID key code, PC scan code and Mac code.
 * Each lookup scans the table linearly with Array.FindIndex, takes the first matching row, and
 * reports false for a code the table lacks. The two lookups into HID take a ref argument and leave
 * the caller's value untouched on a miss, while the two out of HID take an out argument and set it
 * to -1 on a miss.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.CyrefenViewModel
{
	/// <summary>
	/// A key's PC scan code (set 1), Mac virtual key code and USB HID usage id, for the keys a
	/// tile's keyboard can type.
	/// </summary>
	public static class ScanCodeToHidKeyCode
	{
		/// <summary>
		/// Row order matters only if a column ever holds a value twice, since each lookup stops at
		/// its first match; a key added here becomes available in all four directions at once.
		/// </summary>
		private static readonly (HidKeyboardKeyCode HidKeyCode, int PcScanCode, int MacScanCode)[] s_keys =
		{
			(HidKeyboardKeyCode.A, 0x1E, 0x00), (HidKeyboardKeyCode.B, 0x30, 0x0B), (HidKeyboardKeyCode.C, 0x2E, 0x08),
			(HidKeyboardKeyCode.D, 0x20, 0x02), (HidKeyboardKeyCode.E, 0x12, 0x0E), (HidKeyboardKeyCode.F, 0x21, 0x03),
			(HidKeyboardKeyCode.G, 0x22, 0x05), (HidKeyboardKeyCode.H, 0x23, 0x04), (HidKeyboardKeyCode.I, 0x17, 0x22),
			(HidKeyboardKeyCode.J, 0x24, 0x26), (HidKeyboardKeyCode.K, 0x25, 0x28), (HidKeyboardKeyCode.L, 0x26, 0x25),
			(HidKeyboardKeyCode.M, 0x32, 0x2E), (HidKeyboardKeyCode.N, 0x31, 0x2D), (HidKeyboardKeyCode.O, 0x18, 0x1F),
			(HidKeyboardKeyCode.P, 0x19, 0x23), (HidKeyboardKeyCode.Q, 0x10, 0x0C), (HidKeyboardKeyCode.R, 0x13, 0x0F),
			(HidKeyboardKeyCode.S, 0x1F, 0x01), (HidKeyboardKeyCode.T, 0x14, 0x11), (HidKeyboardKeyCode.U, 0x16, 0x20),
			(HidKeyboardKeyCode.V, 0x2F, 0x09), (HidKeyboardKeyCode.W, 0x11, 0x0D), (HidKeyboardKeyCode.X, 0x2D, 0x07),
			(HidKeyboardKeyCode.Y, 0x15, 0x10), (HidKeyboardKeyCode.Z, 0x2C, 0x06), (HidKeyboardKeyCode.D1, 0x02, 0x12),
			(HidKeyboardKeyCode.D2, 0x03, 0x13), (HidKeyboardKeyCode.D3, 0x04, 0x14), (HidKeyboardKeyCode.D4, 0x05, 0x15),
			(HidKeyboardKeyCode.D5, 0x06, 0x17), (HidKeyboardKeyCode.D6, 0x07, 0x16), (HidKeyboardKeyCode.D7, 0x08, 0x1A),
			(HidKeyboardKeyCode.D8, 0x09, 0x1C), (HidKeyboardKeyCode.D9, 0x0A, 0x19), (HidKeyboardKeyCode.D0, 0x0B, 0x1D),
			(HidKeyboardKeyCode.Enter, 0x1C, 0x24), (HidKeyboardKeyCode.Escape, 0x01, 0x35), (HidKeyboardKeyCode.Backspace, 0x0E, 0x33),
			(HidKeyboardKeyCode.Tab, 0x0F, 0x30), (HidKeyboardKeyCode.Space, 0x39, 0x31), (HidKeyboardKeyCode.F1, 0x3B, 0x7A),
			(HidKeyboardKeyCode.F2, 0x3C, 0x78), (HidKeyboardKeyCode.F3, 0x3D, 0x63), (HidKeyboardKeyCode.F4, 0x3E, 0x76),
			(HidKeyboardKeyCode.F5, 0x3F, 0x60), (HidKeyboardKeyCode.F6, 0x40, 0x61), (HidKeyboardKeyCode.F7, 0x41, 0x62),
			(HidKeyboardKeyCode.F8, 0x42, 0x64), (HidKeyboardKeyCode.F9, 0x43, 0x65), (HidKeyboardKeyCode.F10, 0x44, 0x6D),
			(HidKeyboardKeyCode.F11, 0x57, 0x67), (HidKeyboardKeyCode.F12, 0x58, 0x6F), (HidKeyboardKeyCode.Home, 0x47, 0x73),
			(HidKeyboardKeyCode.PageUp, 0x49, 0x74), (HidKeyboardKeyCode.Delete, 0x53, 0x75), (HidKeyboardKeyCode.End, 0x4F, 0x77),
			(HidKeyboardKeyCode.PageDown, 0x51, 0x79), (HidKeyboardKeyCode.RightArrow, 0x4D, 0x7C), (HidKeyboardKeyCode.LeftArrow, 0x4B, 0x7B),
			(HidKeyboardKeyCode.DownArrow, 0x50, 0x7D), (HidKeyboardKeyCode.UpArrow, 0x48, 0x7E),
		};

		/// <summary>
		/// On a miss, hidKeyCode keeps whatever the caller passed in, so the caller must check the
		/// returned bool before using it.
		/// </summary>
		public static bool GetHidKeyCodeFromPcScanCode(int pcScanCode, ref HidKeyboardKeyCode hidKeyCode)
		{
			int index = Array.FindIndex(s_keys, key => key.PcScanCode == pcScanCode);
			if (index >= 0)
			{
				hidKeyCode = s_keys[index].HidKeyCode;
			}
			return index >= 0;
		}

		/// <summary>
		/// Same contract as the PC lookup, matching on the Mac column instead.
		/// </summary>
		public static bool GetHidKeyCodeFromMacScanCode(int macScanCode, ref HidKeyboardKeyCode hidKeyCode)
		{
			int index = Array.FindIndex(s_keys, key => key.MacScanCode == macScanCode);
			if (index >= 0)
			{
				hidKeyCode = s_keys[index].HidKeyCode;
			}
			return index >= 0;
		}

		/// <summary>
		/// pcScanCode is always assigned, as out requires; -1 marks a HID key with no row, and no
		/// scan code in the table is negative.
		/// </summary>
		public static bool GetPcScanCodeFromHidKeyCode(HidKeyboardKeyCode hidKeyCode, out int pcScanCode)
		{
			int index = Array.FindIndex(s_keys, key => key.HidKeyCode == hidKeyCode);
			pcScanCode = index >= 0 ? s_keys[index].PcScanCode : -1;
			return index >= 0;
		}

		/// <summary>
		/// Mirrors the PC reverse lookup on the Mac column, again giving -1 and false for a HID key
		/// that is not in the table.
		/// </summary>
		public static bool GetMacScanCodeFromHidKeyCode(HidKeyboardKeyCode hidKeyCode, out int macScanCode)
		{
			int index = Array.FindIndex(s_keys, key => key.HidKeyCode == hidKeyCode);
			macScanCode = index >= 0 ? s_keys[index].MacScanCode : -1;
			return index >= 0;
		}
	}
}
