/*
 * Combinable bit flags for tile initialisation; the only flag marks fader touch calibration
 * complete.
 */
using System;

namespace PRIRORA.DeviceManagement
{
    [Flags]
    public enum TileInitFlags : int
    {
        FaderTouchCalibrationCompleted = 0x1
    }
}
