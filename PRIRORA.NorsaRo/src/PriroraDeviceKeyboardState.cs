/*
 * Holds an immutable pair of modifier keys and one key code for a keyboard-emulating device. It is
 * built from explicit values, with both defaulting to None, or copied from a HidKeyCommand.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.NorsaRo
{
    public class PriroraDeviceKeyboardState
    {
        /// <summary>
        /// Both fields are None; KeyboardEmulationManager sends this shared instance to release all
        /// keys.
        /// </summary>
        public static readonly PriroraDeviceKeyboardState ReleaseCombo = new PriroraDeviceKeyboardState();
        
        public HidKeyboardModifierKeys HidKeyboardModifierKeys { get; }
        public HidKeyboardKeyCode HidKeyboardKeyCode { get; }


        public PriroraDeviceKeyboardState(HidKeyboardModifierKeys modifier = HidKeyboardModifierKeys.None, HidKeyboardKeyCode pressedKey = HidKeyboardKeyCode.None)
        {
            HidKeyboardModifierKeys = modifier;
            HidKeyboardKeyCode = pressedKey;
        }

        /// <summary>
        /// Reads members of hidKeyCommand directly, so it must not be null;
        /// KeyboardEmulationManager handles null before calling this.
        /// </summary>
        public PriroraDeviceKeyboardState(HidKeyCommand hidKeyCommand)
        {
            HidKeyboardModifierKeys = hidKeyCommand.Modifiers;
            HidKeyboardKeyCode = hidKeyCommand.HidKeyCode;
        }

        public override string ToString()
        {
            return $"{HidKeyboardModifierKeys} | {HidKeyboardKeyCode}";
        }
    }
}
