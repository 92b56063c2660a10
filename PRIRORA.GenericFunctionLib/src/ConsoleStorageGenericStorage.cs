/*
 * Keeps every console-storage setting in one configuration file per executable, shared by all
 * instances. The static constructor runs first: it registers the CSGS LOAD and SAVE commands with
 * the interpreter and tries to create the config directory. It then picks the file name from the
 * executable name and builds the single FileStorage. Each instance adds itself to that storage
 * when constructed. Loading, from code or from the LOAD command, reads the file and then raises
 * InitialisedFromFile.
 */
using System;
using System.IO;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.GenericFunctionLib
{
    public class ConsoleStorageGenericStorage : FileStorageGenericStorage
    {
        private static readonly SeverityTraceSource s_trace;
        private static readonly FileStorage s_fileStorage;

        public static event EventHandler InitialisedFromFile;

        /// <summary>
        /// s_trace is assigned before anything else because the catch block below logs through it.
        /// </summary>
        static ConsoleStorageGenericStorage()
        {
            s_trace = new SeverityTraceSource("ConsoleStorageGenericStorage", SourceLevels.Information);
            Initialise();

            try
            {
                // A failure here is only traced, so the FileStorage is still built, with a path
                // whose directory may not exist.
                Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, "Unable to create config file directory with {0}", ex);
            }

            // Map some executable names onto a shared configuration file name.
            string exeName = ProcessUtil.ExecutableName;
            // The match is ordinal and so case-sensitive. For example, "LiveAudioServer" ends up
            // reading "AudioServerConsoleStorage.cfg", the same file the AudioServer executable
            // uses.
            if (string.Equals(exeName, "LiveAudioServer", StringComparison.Ordinal))
            {
                exeName = "AudioServer";           
            }
            else if (string.Equals(exeName, "BroadcastFrontPanel", StringComparison.Ordinal))
            {
                exeName = "MainMenu";
            }

            s_fileStorage = new FileStorage(new SeverityTraceSource("ConsoleStorageGenericStorage.FileStorage", SourceLevels.Information), Path.Combine(SystemFilePaths.ConfigFileDir, exeName + "ConsoleStorage" + ".cfg"));
        }

        private static void Initialise()
        {
            CmdLevel csgsCmds = new CmdLevel("CSGS", "Console Storage Generic Storage");

            csgsCmds.AddCmd(new Cmd("LOAD", "Loads all settings associated with CSGS", LoadCmd));
            csgsCmds.AddCmd(new Cmd("SAVE", "Saves all settings associated with CSGS", SaveCmd));

            Singleton<Interp>.Instance.AddCmd(csgsCmds);
        }

        public ConsoleStorageGenericStorage(GenericFunction genericFunction)
            : base(genericFunction)
        {
            // Registration is only ever added here, so every instance stays in the shared storage
            // for the life of the process.
            s_fileStorage.Add(this);
        }

        protected override FileStorage GetFileStorage()
        {
            return s_fileStorage;
        }

        public static void LoadValuesFromFile()
        {
            s_fileStorage.LoadValuesFromFile();
            // The event is static, so it is raised with a null sender.
            InitialisedFromFile?.Invoke(null, EventArgs.Empty);
        }

        public static void PrepareForShutdown()
        {
            s_fileStorage.PrepareForShutdown();
        }

        /// <summary>
        /// Does the same as LoadValuesFromFile, so listeners are notified whether the load came
        /// from code or from the command.
        /// </summary>
        private static void LoadCmd()
        {
            s_fileStorage.LoadValuesFromFile();
            InitialisedFromFile?.Invoke(null, EventArgs.Empty);
        }

        private static void SaveCmd()
        {
            s_fileStorage.SaveValuesToFile();
        }
    }
}
