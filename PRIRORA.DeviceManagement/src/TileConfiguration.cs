/*
 * Holds the saved tile configuration: fader touch settings shared by all tiles, plus a list of
 * per-tile entries found by serial. Serials are matched ordinally ignoring case, and a lookup with
 * no match returns null or adds a new entry.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PRIRORA.UtilsLib;
using System.Xml.Serialization;


using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Configuration data for a Tile.
    /// </summary>
    [Obfuscation(Exclude = true, Feature="renaming")]
    public class TileConfiguration : FileSerializableObject<TileConfiguration>
    {
        public FaderTouchSensitivityMode FaderTouchSensitivity { get; set; }
        
        public double FaderTouchReleaseDelayMs { get; set; }

        public List<Tile> Tiles { get; }
        
        public TileConfiguration()
        {
            Tiles = new List<Tile>();
            FaderTouchSensitivity = FaderTouchSensitivityMode.LineMode;
            FaderTouchReleaseDelayMs = 0; // 0 represents no Hold/Release Delay
        }
        
        /// <summary>
        /// Returns the tile's own list, so changes to it change the stored configuration; returns
        /// null when no tile has this serial.
        /// </summary>
        public List<FaderCalibrationConfiguration> GetFaderCalibrationForSerial(string serial)
        {
            var tileConfig = GetTileFromSerial(serial);
            return tileConfig?.FaderCalibration;
        }
        
        public Tile GetTileFromSerial(string serial)
        {
            foreach (var tile in Tiles)
            {
                // The first match wins, so "ab12" and "AB12" reach the same entry.
                if (string.Equals(tile.Serial, serial, StringComparison.OrdinalIgnoreCase))
                    return tile;
            }

            return null;
        }

        /// <summary>
        /// A new tile starts with only its serial and empty settings lists.
        /// </summary>
        public Tile GetOrCreateTileConfigFromSerial(string serial)
        {
            var returnValue = GetTileFromSerial(serial);

            if (returnValue == null)
            {
                returnValue = new Tile() {Serial = serial};
                Tiles.Add(returnValue);
            }
            
            return returnValue;
        }
    }
}
