/*
 * Exposes an LED brightness fraction and raises an event when it changes.
 */
using System;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public interface ILedDimmer
    {
        event EventHandler BrightnessFractionChanged;
        double BrightnessFraction { get; }
    }
}
