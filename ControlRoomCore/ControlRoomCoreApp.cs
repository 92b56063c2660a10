using System.Runtime.CompilerServices;
using PRIRORA.AssignerLib;
using PRIRORA.Communication.ComPort;
using PRIRORA.Communication.Ftdi;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.RalneRen.AppInit.Evratix;
using PRIRORA.StatusBarLib;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.ValdaRio;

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
            coreSection.AddLast(CreateInitElement("StartDeviceDetection", StartDeviceDetection));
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
    }
}
