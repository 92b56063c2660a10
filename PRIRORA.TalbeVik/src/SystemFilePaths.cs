using System;
using System.IO;

namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// Where the product keeps its files: under the folder the CONTROLROOMCORE_HOME environment
    /// variable names, or else ControlRoomCore in the user's home folder. Read each time, so a
    /// change of the variable is seen; the folders are not created here.
    /// </summary>
    public static class SystemFilePaths
    {
        public const string BaseDirEnvironmentVariable = "CONTROLROOMCORE_HOME";

        public static string BaseDir
        {
            get
            {
                var baseDir = Environment.GetEnvironmentVariable(BaseDirEnvironmentVariable);
                return string.IsNullOrWhiteSpace(baseDir)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "ControlRoomCore")
                    : baseDir;
            }
        }

        public static string ConfigFileDir => Path.Combine(BaseDir, "Config");

        /// <summary>
        /// Holds the current run's log folder and the archive of earlier runs.
        /// </summary>
        public static string BaseLogFileDir => Path.Combine(BaseDir, "Logs");

        public static string CurrentLogFileDir => Path.Combine(BaseLogFileDir, "Current");

        public static string ProductPerUserHiddenDataDir => Path.Combine(BaseDir, ".UserData");
    }
}
