/*
 * Declares keyboard-state sending for one emulating device and for a manager that takes an
 * optional tile id.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.NorsaRo
{
    public interface IEmulatesHidKeyboard
    {
        void SendKeyStateToDevice(PriroraDeviceKeyboardState keyCombo);
    }

    public interface IManagesKeyboardEmulation
    {
        void SendKeyStateToDevice(PriroraDeviceKeyboardState keyCombo, int? tileId = null);
    }
}
