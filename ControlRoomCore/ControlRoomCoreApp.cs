using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.Communication.ComPort;
using PRIRORA.Communication.Ftdi;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.DawControlAssigner;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.DeviceManagement;
using PRIRORA.DravaTra;
using PRIRORA.GenericFunctionLib;
using PRIRORA.MacVirtualMidi;
using PRIRORA.MeterSlotsLib;
using PRIRORA.MeterSlotsLib.ConsoleSettings;
using PRIRORA.MeterSlotsLib.LatchedOverloads;
using PRIRORA.NetworkTypes;
using PRIRORA.NorsaRo;
using PRIRORA.PropertyNotification;
using PRIRORA.RalneRen.AppInit.Evratix;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.RalneRen.FileSystem;
using PRIRORA.StatusBarLib;
using PRIRORA.TalbeVik;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.ValdaRio;
using PRIRORA.VirtualMidi;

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
            coreSection.AddLast(CreateInitElement("InitialiseMetering", InitialiseMetering));
            coreSection.AddLast(CreateInitElement("InitialiseGroups", InitialiseGroups));
            coreSection.AddLast(CreateInitElement("InitialiseGenericStorage", InitialiseGenericStorage));
            coreSection.AddLast(CreateInitElement("CreateVirtualMidiPorts", CreateVirtualMidiPorts));
            coreSection.AddLast(CreateInitElement("CreateDawControlManager", CreateDawControlManager));
            coreSection.AddLast(CreateInitElement("StartDeviceDetection", StartDeviceDetection));
            coreSection.AddLast(CreateInitElement("CreateTileManager", CreateTileManager));
            coreSection.AddLast(CreateInitElement("CreateProtoBufManager", CreateProtoBufManager));
            coreSection.AddLast(CreateInitElement("StartGarbageTest", StartGarbageTest));
            coreSection.AddLast(CreateInitElement("StartThreadTest", StartThreadTest));
            TopLevelInitSection.AddLast(coreSection);

            var endSection = new InitSection("ControlRoomCore.End");
            endSection.AddLast(CreateInitElement("EndInitialisation", EndInitialisation));
            endSection.AddLast(CreateInitElement("StartCmdInterp", StartCmdInterp));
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
            IUserMessageDisplay messageDisplay = new StatusBarMessageDisplay();
            Assigner.TheAssigner.AssignerStatusEvent += (sender, message) => messageDisplay.DisplayUserMessage(message);
        }

        /// <summary>
        /// The meter settings, with their peak and overload hold functions and controls where the
        /// product has them, and the latched overloads of every meter values cache that
        /// MeterSlots.RegisterMetering makes (the "Overloads" level), lighting MeterGlobalOverload.
        /// </summary>
        private void InitialiseMetering(InitParameters parameters)
        {
            _ = MeterSettings.Instance;
            if (Options.Options.IsOracleFamily)
            {
                OracleMeterSettingsFunctions.CreateAssignerFunctions();
                OracleMeterSettingsControls.CreateAssignerControls();
            }
            _ = new LatchedMeterOverloadsManager(MeterSlotsLatchedOverloadsCache.Instance, new GlobalOverloadLedFunction());
        }

        /// <summary>
        /// The group manager, with its "Groups" level and the worker that assigns groups' controls.
        /// </summary>
        private void InitialiseGroups(InitParameters parameters)
        {
            _ = GroupManager.Instance;
        }

        /// <summary>
        /// CoreMIDI ports on macOS, the mock ports elsewhere; one per virtual MIDI port number.
        /// </summary>
        private void CreateVirtualMidiPorts(InitParameters parameters)
        {
            if (TalbeVik.ProcessUtil.SoftwarePlatform.IsMacOS())
            {
                VirtualMidiPortManager.Instance.SetVirtualMidiPortCreator((name, port, inhibitor) => new MacVirtualMidiPort(name, port, inhibitor));
            }
            else
            {
                VirtualMidiPortManager.Instance.SetVirtualMidiPortCreator((name, port, inhibitor) => new MockVirtualMidiPort(name, port, inhibitor));
            }

            VirtualMidiPortManager.Instance.CreateVirtualMidiPorts(new VirtualMidiPortModeInhibitor());
        }

        /// <summary>
        /// One DAW port per virtual MIDI port, each without a DAW until one is chosen, with its DAW
        /// assigner functions and HUI plugin editor; the DAW meters count lit segments, two per strip.
        /// </summary>
        private void CreateDawControlManager(InitParameters parameters)
        {
            _ = new DawControlManagerTermCommands(new VirtualMidiDawControlManager());
            var dawMeters = MeterSlots.RegisterMetering(new MeteringProfile(MeterDomain.Daw, 1, 2 * AssignerRegularity.DawPort_Strips.NumRegulars(), 1)
            {
                SignalFormat = SignalFormat.NumberOfLitSegments,
            });
            DawPortFunctions.CreateForAllPorts(dawMeters);
        }

        /// <summary>
        /// Detected devices reach the PriroraDeviceDetector.RegisterForDeviceInfo callbacks. The
        /// FTDI device and TxMessage levels are added by their classes' static constructors, run
        /// here so the commands exist before the first device or message.
        /// </summary>
        private void StartDeviceDetection(InitParameters parameters)
        {
            RuntimeHelpers.RunClassConstructor(typeof(FtdiDeviceCommunication).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(TxMessage).TypeHandle);
            PriroraDeviceDetector.RegisterDeviceDetector(new FtdiDeviceDetector());
            PriroraDeviceDetector.RegisterDeviceDetector(new ComPortDeviceDetector());
            PriroraDeviceDetector.StartDetection();
        }

        /// <summary>
        /// The tiles: their test mode (TileTestMode's function drives TestMode and each listed
        /// tile), the tile manager (which registers for detected tiles), the tile information
        /// listing every tile type's tiles, and the keyboard, mouse and media-key emulation
        /// through the tiles.
        /// </summary>
        private void CreateTileManager(InitParameters parameters)
        {
            TestMode.Instance.Init();
            var tileManager = new ControlRoomCoreTileManager();
            var tileInfo = new TileInfo(null);
            foreach (var tileType in Enum.GetValues<TileType>().Where(tileType => tileType != TileType.Unknown))
            {
                tileInfo.RegisterTileAddedCallback(tileType, tileManager.CreateTileAssignment);
            }
            tileInfo.MonitorControlSurfaceTiles();
            Assigner.TheAssigner.AssignByName("TileTestModeMonitor", AssignerRegularity.SystemLevel, 0, 0, new FunctionId("TileTestMode", AssignerRegularity.Interpreted, 0, 0));
            _ = new KeyboardEmulationManager(tileManager);
            _ = new MouseEmulationManager(tileManager);
            _ = new MediaKeysEmulationManager(tileManager);
        }

        private void CreateProtoBufManager(InitParameters parameters)
        {
            _ = new ProtoBufManager();
            _ = NotificationManager.Instance;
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
