/*
 * Stores per-tile settings for a tile identified by serial: LCD display settings and fader
 * calibration ranges. Each is looked up by index and created on first request, so the getters
 * always return an entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    [Obfuscation(Exclude = true, Feature="renaming")]
    public class Tile
    {
        public bool WasPreviouslyDetected { get; set; }
        public string Serial { get; set; }
        public List<LcdDisplaySetting> LcdDisplaySettings { get; }
        public List<FaderCalibrationConfiguration> FaderCalibration { get; }

        public Tile()
        {
            LcdDisplaySettings = new List<LcdDisplaySetting>();
            FaderCalibration = new List<FaderCalibrationConfiguration>();
        }

        /// <summary>
        /// Returns the first setting whose Index matches. Otherwise it adds a new setting built
        /// with the value 128 to the list, so later calls return that same object.
        /// </summary>
        public LcdDisplaySetting GetLcdContrastSetting(int lcdIndex)
        {
            var current = LcdDisplaySettings.FirstOrDefault(lcdSetting => lcdSetting.Index == lcdIndex);
            if (current != null)
                return current;

            var newLcdSetting = new LcdDisplaySetting(lcdIndex, 128);
            LcdDisplaySettings.Add(newLcdSetting);
            return newLcdSetting;
        }
        
        /// <summary>
        /// Uses the same get-or-create pattern; a new entry covers FaderController's full position
        /// range until it is changed.
        /// </summary>
        public FaderCalibrationConfiguration GetFaderCalibrationConfiguration(int faderIndex)
        {
            var current = FaderCalibration.FirstOrDefault(faderCalibrationConfig => faderCalibrationConfig.Index == faderIndex);
            if (current != null)
                return current;

            var newFaderCalibration = new FaderCalibrationConfiguration(faderIndex);
            FaderCalibration.Add(newFaderCalibration);
            return newFaderCalibration;
        }
    }
}
