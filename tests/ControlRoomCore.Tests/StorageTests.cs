/*
 * Checks how the generic storage classes save and bring back function values: console and user
 * settings through the CSGS and USGS prompt commands, project storage through file-operation
 * requests sent to the FileOperations function, and snapshots stored, recalled directly or by
 * crossfade, and upgraded. Most tests create functions in the shared program and change values
 * between operations, so each assertion shows which stored value came back. One test starts two
 * child processes to see that console settings survive a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;
using PRIRORA.TalbeVik;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class StorageTests
    {
        [Fact]
        public void ConsoleAndUserSettingsSaveAndLoadAtThePrompt()
        {
            _ = ProgramFixture.Instance;
            var console = new TestRealFunction("StTest.Console", 0, 0, 10, GenericFunctionStorageClass.ConsoleStorage);
            var user = new TestRealFunction("StTest.User", 0, 0, 10, gf => new UserStorageGenericStorage(gf), gf => new NoGenericGrouping(gf));
            var consoleFile = Path.Combine(SystemFilePaths.ConfigFileDir, UtilsLib.ProcessUtil.ExecutableName + "ConsoleStorage.cfg");
            // Deleting the file first makes the first load report that there is no settings file.
            File.Delete(consoleFile);

            var missing = ProgramFixture.Run("CSGS LOAD");
            console.SetValue(new RealValueEventArgs(4));
            user.SetValue(new RealValueEventArgs(3));
            var saved = ProgramFixture.Run("CSGS SAVE", "USGS SAVE");
            // Changed after the save, so the loads below must bring back 4 and 3.
            console.SetValue(new RealValueEventArgs(9));
            user.SetValue(new RealValueEventArgs(8));
            var loaded = ProgramFixture.Run("CSGS LOAD", "USGS LOAD");
            var reloaded = (console.Value, user.Value);
            // After PrepareForShutdown, the next load is expected to leave 6 in place instead of
            // restoring 4.
            console.SetValue(new RealValueEventArgs(6));
            ConsoleStorageGenericStorage.PrepareForShutdown();
            ProgramFixture.Run("CSGS LOAD");

            Assert.Contains("No settings file", missing);
            Assert.Contains("Saved", saved);
            Assert.Contains("Loaded", loaded);
            Assert.Equal((4.0, 3.0), reloaded);
            Assert.Equal(6, console.Value);
            Assert.True(File.Exists(consoleFile));
        }

        [Fact]
        public void ConsoleSettingsSavedAtThePromptLoadAtTheNextStart()
        {
            // A fresh home has no console settings, which gives the zero counts.
            var home = Path.Combine(Path.GetTempPath(), "ControlRoomCoreTests-storage-" + Guid.NewGuid());

            var first = ProgramFixture.RunProcess(home, "CSGS SAVE\nCSGS LOAD\nexit\n");
            var second = ProgramFixture.RunProcess(home, "exit\n");

            // The second run's load at start-up reads the file the first run saved.
            Assert.Contains("Saved 0 settings", first.Output);
            Assert.Contains("Loaded 0 of 0 settings", first.Output);
            Assert.Contains("Loaded 0 of 0 settings", second.Output);
        }

        [Fact]
        public void FileOperationRequestsRunTheirActionsOnMementoStorage()
        {
            _ = ProgramFixture.Instance;
            var function = new TestRealFunction("StTest.Memento", 0, 0, 10, GenericFunctionStorageClass.ProjectLevelStorage);
            var requests = new Probe(new FunctionId("FileOperations", AssignerRegularity.SystemWide, 0, 0));
            var path = Path.Combine(ProgramFixture.Home, "Data", "StTest.xml");
            // Each request names the same path, so every operation works on one file and its
            // autosave.
            void Request(FileOperation operation) => requests.Send(new FileOperationRequestValueEventArgs(new FileOperationRequest("Generic", operation, path)));

            // Trace: Save stores 3, Autosave stores 8 in the autosave file, Load brings back 3,
            // Restore brings back 8, and Clear leaves 0.
            function.SetValue(new RealValueEventArgs(3));
            Request(FileOperation.Save);
            function.SetValue(new RealValueEventArgs(8));
            Request(FileOperation.Autosave);
            function.SetValue(new RealValueEventArgs(5));
            Request(FileOperation.Load);
            var afterLoad = function.Value;
            Request(FileOperation.Restore);
            var afterRestore = function.Value;
            Request(FileOperation.Clear);

            Assert.Equal((3.0, 8.0, 0.0), (afterLoad, afterRestore, function.Value));
            // Autosave writes beside the main file, with ".autosave" appended to its name.
            Assert.True(File.Exists(path + ".autosave"));
        }

        [Fact]
        public void SnapshotsRecallAtOnceOrByCrossfadeAndUpgradeObsoleteMementos()
        {
            _ = ProgramFixture.Instance;
            var snapped = new SwitchBoolGenericFunction("StTest.Snapped", AssignerRegularity.Special, 0, 0, new[] { "Snp" }, storageClass: GenericFunctionStorageClass.SnapshotStorage);
            var faded = new TestRealFunction("StTest.Faded", 0, 0, 10, GenericFunctionStorageClass.OffsetRealSnapshotStorage);
            var snapshot = new Snapshot();
            snapped.SetValue(BoolValueEventArgs.True);
            faded.SetValue(new RealValueEventArgs(2));
            ((SnapshotStorageGenericStorage)snapped.GenericStorage).Store(snapshot);
            ((SnapshotStorageGenericStorage)faded.GenericStorage).Store(snapshot);
            // Changed after the store, so the recall must bring back true and 2.
            snapped.SetValue(BoolValueEventArgs.False);
            faded.SetValue(new RealValueEventArgs(6));
            var crossfade = new SnapshotCrossfadeCollection();

            ((SnapshotStorageGenericStorage)snapped.GenericStorage).Recall(snapshot);
            ((SnapshotStorageGenericStorage)faded.GenericStorage).Recall(snapshot, crossfade);
            // The bool is recalled at once. The real value fades from 6 toward 2, so at fraction
            // 0.5 it reads 4 and at 1 it reaches 2.
            crossfade.FireAll(AssignerRegularity.Special, 0, AutoSection.Fader, TransitionStyle.PercentageFade, 0.5);
            var halfway = faded.Value;
            crossfade.FireAll(AssignerRegularity.Special, 0, AutoSection.Fader, TransitionStyle.PercentageFade, 1);

            Assert.True(snapped.CurrentBoolValue.BoolValue);
            Assert.Equal((4.0, 2.0), (halfway, faded.Value));

            // An obsolete memento is added and registered. The upgrade must drop it, leaving the
            // two stored mementos in their order.
            snapshot.Add(new SnapshotStorageGenericStorage.SnapshotGenericStorageMemento(new FunctionId("StTest.Obsolete", AssignerRegularity.Special, 0, 0), BoolValueEventArgs.True));
            SnapshotStorageObsoleteMementoUpgrader.RegisterObsoleteMemento("StTest.Obsolete");
            SnapshotStorageGenericStorage.UpgradeSnapshot(snapshot, 2, new List<UpgradeDowngradeMetadata>());

            Assert.Equal(new[] { "StTest.Snapped", "StTest.Faded" }, snapshot.Select(memento => memento.FunctionId.Name));
        }
    }
}
