/*
 * Loads the tile configuration from its file on first use and shares it. Every read, lookup and
 * save takes s_lock, so calls from different threads run one at a time.
 */
using System.IO;
using PRIRORA.TalbeVik;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// The tiles' saved configuration (fader calibration by serial), read from
    /// Config/TileConfiguration.xml on first use and written there on Save.
    /// </summary>
    public static class TileConfigurationData
    {
        private static readonly object s_lock = new object();
        /// <summary>
        /// Null until Configuration is first read.
        /// </summary>
        private static TileConfiguration s_configuration;

        private static string FilePath => Path.Combine(SystemFilePaths.ConfigFileDir, "TileConfiguration.xml");

        public static TileConfiguration Configuration
        {
            get
            {
                lock (s_lock)
                {
                    // If loading throws, the field stays null and the next read tries the file
                    // again.
                    return s_configuration ??= TileConfiguration.LoadFromFile(FilePath);
                }
            }
        }

        public static Tile GetOrCreateTileConfigFromSerial(string serial)
        {
            lock (s_lock)
            {
                // Configuration takes s_lock again on the same thread, which the lock allows.
                return Configuration.GetOrCreateTileConfigFromSerial(serial);
            }
        }

        public static void Save()
        {
            lock (s_lock)
            {
                Configuration.SaveToFile(FilePath);
            }
        }
    }
}
