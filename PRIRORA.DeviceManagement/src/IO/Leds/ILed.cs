/*
 * Settable state of one LED: main colour, brightness percentage and status.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.IO.Leds
{
    public interface ILed
    {
        LedColourType MainColour { get; set; }
        double MainBrightnessPercentage { get; set; }
        LedStatus LedStatus { get; set; }
    }
}
