/*
 * Converts modifier flags between the remote editor's bit values and a HID keyboard modifier set,
 * in both directions. Each direction tests four bits one by one and ORs in the match, so any bit
 * outside those four is dropped.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.CyrefenViewModel
{
	/// <summary>
	/// The remote editor's modifier flags (JUCE ModifierKeys: shift 1, ctrl 2, alt 4, command 8)
	/// against a HID keyboard report's modifier byte; the HID keys are taken as the left-hand ones.
	/// </summary>
	public static class JuceModifierKeysToUsbHidModifierKeys
	{
		private const int JuceShift = 1;
		private const int JuceCtrl = 2;
		private const int JuceAlt = 4;
		private const int JuceCommand = 8;

		/// <summary>
		/// Each JUCE bit maps to its left-hand HID key; for example 3 (shift and ctrl) gives
		/// LeftShift | LeftControl.
		/// </summary>
		public static HidKeyboardModifierKeys GetUsbHidModifiersFromJuceModifiers(int juceModifiers)
		{
			var modifiers = HidKeyboardModifierKeys.None;
			if ((juceModifiers & JuceShift) != 0) modifiers |= HidKeyboardModifierKeys.LeftShift;
			if ((juceModifiers & JuceCtrl) != 0) modifiers |= HidKeyboardModifierKeys.LeftControl;
			if ((juceModifiers & JuceAlt) != 0) modifiers |= HidKeyboardModifierKeys.LeftAlt;
			if ((juceModifiers & JuceCommand) != 0) modifiers |= HidKeyboardModifierKeys.LeftGui;
			return modifiers;
		}

		/// <summary>
		/// A key on either hand sets the JUCE bit, so RightAlt gives 4, and a round trip turns
		/// right-hand keys into left-hand ones.
		/// </summary>
		public static int GetJuceModifiersFromUsbHidModifiers(HidKeyboardModifierKeys hidModifiers)
		{
			int juceModifiers = 0;
			if ((hidModifiers & (HidKeyboardModifierKeys.LeftShift | HidKeyboardModifierKeys.RightShift)) != 0) juceModifiers |= JuceShift;
			if ((hidModifiers & (HidKeyboardModifierKeys.LeftControl | HidKeyboardModifierKeys.RightControl)) != 0) juceModifiers |= JuceCtrl;
			if ((hidModifiers & (HidKeyboardModifierKeys.LeftAlt | HidKeyboardModifierKeys.RightAlt)) != 0) juceModifiers |= JuceAlt;
			if ((hidModifiers & (HidKeyboardModifierKeys.LeftGui | HidKeyboardModifierKeys.RightGui)) != 0) juceModifiers |= JuceCommand;
			return juceModifiers;
		}
	}
}
