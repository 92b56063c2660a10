/*
 * Declares mouse-state sending for one emulating device and for a manager of mouse emulation.
 */
namespace PRIRORA.NorsaRo
{
    public interface IEmulatesHidMouse
    {
        void SendMouseStateToDevice(PriroraDeviceMouseState mouseState);
    }

    public interface IManagesMouseEmulator
    {
        void SendMouseStateToDevice(PriroraDeviceMouseState mouseState);
    }
}
