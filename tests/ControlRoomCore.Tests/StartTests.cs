/*
 * Checks the program's start and end: the order of its init sections as reported at the prompt,
 * the refusal of a second instance that shares the fixture's home, log archiving across two runs,
 * batch-file commands, and the system information written to the log. Tests that need an exit code
 * or a fresh home start the built program as a child process; the others use the shared in-process
 * program.
 */
using System;
using System.IO;
using System.Linq;
using PRIRORA.TalbeVik;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class StartTests
    {
        [Fact]
        public void InitSectionsRunInOrder()
        {
            var output = ProgramFixture.Run("INITialisation Show");

            Assert.DoesNotContain("[not run]", output);
            // Takes each name's first index in the output. A missing name gives -1, which the next
            // assertion rejects, and the array must already be in ascending order for the sections
            // to count as ordered.
            var order = new[] { "Evratix.Begin:", "Restrict To One Instance Per User", "InitLogFileArchiver", "ControlRoomCore:", "InitialiseAssigner", "EndInitialisation", "StartCmdInterp" }
                .Select(name => output.IndexOf(name, StringComparison.Ordinal)).ToArray();
            Assert.DoesNotContain(-1, order);
            Assert.Equal(order.OrderBy(index => index), order);
        }

        [Fact]
        public void SecondInstanceIsRefused()
        {
            // The in-process program must be running, holding its instance lock, before the child
            // starts with the same home.
            _ = ProgramFixture.Instance;

            var (exitCode, output) = ProgramFixture.RunProcess(ProgramFixture.Home, "exit\n");

            Assert.Equal(1, exitCode);
            Assert.Contains("Another instance", output);
        }

        [Fact]
        public void ExitEndsTheProgramAndTheNextStartArchivesItsLog()
        {
            // A new home for each run keeps this test's logs apart from the fixture's logs.
            var home = Path.Combine(Path.GetTempPath(), "ControlRoomCoreTests-archive-" + Guid.NewGuid());

            var first = ProgramFixture.RunProcess(home, "VERsion\nexit\n");
            var second = ProgramFixture.RunProcess(home, "exit\n");

            Assert.Equal(0, first.ExitCode);
            Assert.Contains("Version: [", first.Output);
            Assert.Equal(0, second.ExitCode);
            // The second start archives the first run's log, which leaves exactly one archived log
            // and one current log.
            Assert.Single(Directory.GetFiles(Path.Combine(home, "Logs", "Archive"), "*.log", SearchOption.AllDirectories));
            Assert.Single(Directory.GetFiles(Path.Combine(home, "Logs", "Current"), "*.log"));
        }

        [Fact]
        public void BatchCommandsRunOnceTheSettingsAreLoaded()
        {
            var home = Path.Combine(Path.GetTempPath(), "ControlRoomCoreTests-batch-" + Guid.NewGuid());
            Directory.CreateDirectory(home);
            var batch = Path.Combine(home, "batch.txt");
            File.WriteAllText(batch, "VERsion\nexit\n");

            // Standard input is empty; the commands come only from the file given with -B.
            var (exitCode, output) = ProgramFixture.RunProcess(home, "", arguments: "-B " + batch);

            Assert.Equal(0, exitCode);
            // The last settings message must be found (not -1) and must come no later than the
            // version output.
            var settingsLoaded = output.LastIndexOf("No settings file", StringComparison.Ordinal);
            Assert.InRange(settingsLoaded, 0, output.IndexOf("Version: [", StringComparison.Ordinal));
        }

        [Fact]
        public void SystemInformationIsTraced()
        {
            _ = ProgramFixture.Instance;

            // Picks the fixture's own log by this process's id. Single fails if no log matches or
            // if several do.
            var log = Directory.GetFiles(SystemFilePaths.CurrentLogFileDir, "*.log")
                .Select(file => File.ReadAllText(file)).Single(text => text.Contains("Process ID: [" + Environment.ProcessId + "]"));

            Assert.Contains("CPU Name: [", log);
            Assert.Contains("Machine Name Hash: [", log);
        }
    }
}
