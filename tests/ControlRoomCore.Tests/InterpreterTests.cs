/*
 * Runs commands through the program's interpreter with ProgramFixture.Run and checks the text
 * printed. It covers level navigation with help and quit, name matching, argument errors, quoted
 * arguments and the process property listing. Interp.Instance is one shared interpreter, so the
 * current level carries from one Run call to the next.
 */
using PRIRORA.CmdInterp;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class InterpreterTests
    {
        [Fact]
        public void HelpListsTheCurrentLevelAndQuitGoesBack()
        {
            // Entering Garbage makes it the current level, so help lists GRAB but not Threadtest;
            // quit then returns to Root, where help lists Threadtest.
            var inGarbage = ProgramFixture.Run("Garbage", "help");
            var level = Interp.Instance.CurrentLevel.Name;
            var atTop = ProgramFixture.Run("quit", "help");

            Assert.Equal("Garbage", level);
            Assert.Contains("GRAB", inGarbage);
            Assert.DoesNotContain("Threadtest", inGarbage);
            Assert.Contains("Threadtest", atTop);
            Assert.Equal("Root", Interp.Instance.CurrentLevel.Name);
        }

        [Fact]
        public void CommandsAnswerToTheCapitalsOfTheirNames()
        {
            // ver and VERSION both reach the version command, while VE is rejected as unknown.
            Assert.Contains("Version: [", ProgramFixture.Run("ver"));
            Assert.Contains("Compiled: [", ProgramFixture.Run("VERSION"));
            Assert.Contains("Unknown command or level 'VE'", ProgramFixture.Run("VE"));
        }

        [Fact]
        public void AWordWhereANumberIsWantedGivesTheMessage()
        {
            // A word where <bytes> is wanted and a missing <bytes> give different messages.
            Assert.Contains("not a valid 32bit integer", ProgramFixture.Run("Garbage GRAB abc"));
            Assert.Contains("Missing argument <bytes>", ProgramFixture.Run("Garbage GRAB"));
        }

        [Fact]
        public void AQuotedArgumentKeepsAHyphenAfterASpace()
        {
            // The quotes keep "disk full - retry" as one argument, hyphen and spaces included.
            Assert.Contains("[Error] disk full - retry", ProgramFixture.Run("StatusBar Error \"disk full - retry\" Short"));
        }

        [Fact]
        public void ProcessPropertiesAreShown()
        {
            var output = ProgramFixture.Run("ProcessUtil");

            Assert.Contains("ExecutableName", output);
            Assert.Contains("UnhandledExceptionsTerminateProcess", output);
        }
    }
}
