/*
 * Keeps per-user, application-wide generic function settings in one configuration file shared by
 * every instance. The static constructor registers the LOAD and SAVE debug commands, ensures the
 * ConfigFiles directory exists and asks FileStorage to move the file there from the parent
 * directory. It then creates the single shared FileStorage. Each new instance adds itself to that
 * storage, and loading and saving always act on the whole file.
 */
using System.Diagnostics;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Class to handle application wide persistent storage.
    /// </summary>
    public class UserStorageGenericStorage : FileStorageGenericStorage
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(UserStorageGenericStorage), SourceLevels.Information);

        /// <summary>
        /// A single storage serves all instances. The static constructor assigns it, so it exists
        /// before any instance constructor adds to it.
        /// </summary>
        private static readonly FileStorage s_fileStorage;

        public UserStorageGenericStorage(GenericFunction genericFunction) : base(genericFunction)
        {
            s_fileStorage.Add(this);
        }

        static UserStorageGenericStorage()
        {
            // The commands are registered before any directory or file work, so they exist even if
            // that work fails.
            Initialise();

            string producPerUserConfigFilesDirPath = Path.Combine(SystemFilePaths.ProductPerUserHiddenDataDir, "ConfigFiles");

            // Directory.CreateDirectory does nothing when the directory already exists. Any
            // exception it throws is logged, and initialisation carries on.
            try
            {
                // Create subdirectory for configuration files if necessary
                Directory.CreateDirectory(producPerUserConfigFilesDirPath);
            }
            catch (System.Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, "Unable to create product user data directory with {0}", e);
            }

            // Example: an executable named App gives the file name AppUserStorage.cfg.
            string userStorageFileName = ProcessUtil.ExecutableName + "UserStorage" + ".cfg";
            // The move runs before the FileStorage is created, so the file is already at the new
            // path that the storage is given.
            RelocateRelevantFile(producPerUserConfigFilesDirPath, userStorageFileName);
            s_fileStorage = new FileStorage(new SeverityTraceSource($"{nameof(UserStorageGenericStorage)}.FileStorage", SourceLevels.Information), Path.Combine(producPerUserConfigFilesDirPath, userStorageFileName));
        }

        private static void Initialise()
        {
            // This must be done at start up so that the commands are available for the 
            // debug TCP command line interface.
            CmdLevel grp = new CmdLevel("USGS", "User Storage Generic Storage");

            grp.AddCmd(new Cmd("LOAD", "Loads all settings associated with USGS", LoadCmd));
            grp.AddCmd(new Cmd("SAVE", "Saves all settings associated with USGS", SaveCmd));

            Singleton<Interp>.Instance.AddCmd(grp);
        }

        private static void RelocateRelevantFile(string directoryPath, string fileName)
        {
            // Check if we have the file in old location
            string oldFilePath = Path.Combine(SystemFilePaths.ProductPerUserHiddenDataDir, fileName);

            // If so move it to the new location
            string fileNewPath = Path.Combine(directoryPath, fileName);

            FileStorage.Move(oldFilePath, fileNewPath);
        }

        protected override FileStorage GetFileStorage()
        {
            return s_fileStorage;
        }

        /// <summary>
        /// Public route to the same reload that the LOAD debug command performs.
        /// </summary>
        public static void LoadValuesFromFile()
        {
            s_fileStorage.LoadValuesFromFile();
        }

        private static void LoadCmd()
        {
            s_fileStorage.LoadValuesFromFile();
        }

        private static void SaveCmd()
        {
            s_fileStorage.SaveValuesToFile();
        }
    }
}
