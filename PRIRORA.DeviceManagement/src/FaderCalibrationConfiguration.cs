/*
 * Holds the physical position range to use for one fader, identified by index, and renders it as a
 * readable line for logs.
 */
using System;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    public class FaderCalibrationConfiguration
    {
        public int Index { get; set; }
        
        public int MinPhysicalPositionToUse { get; set; }
        
        public int MaxPhysicalPositionToUse { get; set; }

        public FaderCalibrationConfiguration() {}

        /// <summary>
        /// Starts with the full range allowed by FaderController; the parameterless constructor
        /// instead leaves the index and both limits at zero.
        /// </summary>
        public FaderCalibrationConfiguration(int index)
        {
            Index = index;
            MinPhysicalPositionToUse = FaderController.MinFaderPosition;
            MaxPhysicalPositionToUse = FaderController.MaxFaderPosition;
        }

        public override string ToString()
        {
            return $"Fader {Index} ranges from {MinPhysicalPositionToUse} to {MaxPhysicalPositionToUse}";
        }
    }
}
