using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.PropertyNotification;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.RalneRen.AppInit.Evratix;
using PRIRORA.StatusBarLib;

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
            coreSection.AddLast(CreateInitElement("CreateProtoBufManager", CreateProtoBufManager));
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

        private void CreateProtoBufManager(InitParameters parameters)
        {
            _ = new ProtoBufManager();
        }
    }
}
