/*
 * Per-fader control, addressed by fader index, of backstop PFL enable and notch position.
 */
namespace PRIRORA.DeviceManagement.IO.Faders
{
    public interface IControlsFaderBackstopPfl
    {
        void SetFaderBackstopPflEnable(int faderIndex, bool enable);
        void SetFaderBackstopPflNotchPosition(int faderIndex, int position);
    }
}
