using System.IO;
using System.Runtime.CompilerServices;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.RalneRen.AppInit.Evratix;
using PRIRORA.RalneRen.FileSystem;
using PRIRORA.StatusBarLib;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore
{
    /// <summary>
    /// The ControlRoomCore application: EvratixApp's common start, then the program's own parts,
    /// then the interpreter.
    /// </summary>
    public class ControlRoomCoreApp : EvratixApp
    {
        protected override void ConfigureInitOrder()
        {
            base.ConfigureInitOrder();

            var coreSection = new InitSection("ControlRoomCore");
            coreSection.AddLast(CreateInitElement("AddCommonCommands", AddCommonCommands));
            coreSection.AddLast(CreateInitElement("InitialiseAssigner", InitialiseAssigner));
            coreSection.AddLast(CreateInitElement("InitialiseStatusBar", InitialiseStatusBar));
            coreSection.AddLast(CreateInitElement("InitialiseGenericStorage", InitialiseGenericStorage));
            coreSection.AddLast(CreateInitElement("StartGarbageTest", StartGarbageTest));
            coreSection.AddLast(CreateInitElement("StartThreadTest", StartThreadTest));
            TopLevelInitSection.AddLast(coreSection);

            var endSection = new InitSection("ControlRoomCore.End");
            endSection.AddLast(CreateInitElement("StartCmdInterp", StartCmdInterp));
            endSection.AddLast(CreateInitElement("EndInitialisation", EndInitialisation));
            endSection.AddLast(CreateInitElement("SaveIniFiles", SaveIniFiles));
            TopLevelInitSection.AddLast(endSection);
        }

        protected override Assigner CreateAssigner(InitParameters parameters)
        {
            return new LocalAssigner(4096, 4096, new AssignerLatencyManager());
        }

        private void InitialiseStatusBar(InitParameters parameters)
        {
            StatusBar.Instance.Initialise("Combined Status", AssignerRegularity.OnChange, 0);
            _ = new StatusBarListenerFunction();
            StatusBarMessageReporter.Instance.Init();
        }
    
        /// <summary>
        /// Memento files (in the Data folder) answer file-operation requests sent to the
        /// FileOperations function. The console (CSGS) and user (USGS) settings files load once
        /// every part has made its functions, and the console settings are saved at shutdown.
        /// </summary>
        private void InitialiseGenericStorage(InitParameters parameters)
        {
            MementoFileStorageGenericStorage.SetMementoFileStorageProvider(new MementoFileStorageProvider(Path.Combine(SystemFilePaths.BaseDir, "Data")));
            _ = new FileOperationInputAssignerFunction("FileOperations", AssignerRegularity.SystemWide, 0, 0, new StorageFileOperationsHandler());
            RuntimeHelpers.RunClassConstructor(typeof(ConsoleStorageGenericStorage).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(UserStorageGenericStorage).TypeHandle);
            LifetimeManagement.OnEndInit += (sender, e) =>
            {
                ConsoleStorageGenericStorage.LoadValuesFromFile();
                UserStorageGenericStorage.LoadValuesFromFile();
            };
            LifetimeManagement.OnBeginShutDown += (sender, e) => ConsoleStorageGenericStorage.PrepareForShutdown();
        }
    }
}
