using System;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The modifier byte of a USB HID keyboard report, one bit per key.
	/// </summary>
	[Flags]
	public enum HidKeyboardModifierKeys : byte
	{
		None = 0,
		LeftControl = 0x01,
		LeftShift = 0x02,
		LeftAlt = 0x04,
		LeftGui = 0x08,
		RightControl = 0x10,
		RightShift = 0x20,
		RightAlt = 0x40,
		RightGui = 0x80,
	}
}
