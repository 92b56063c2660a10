/*
 * Drives the assigner's text commands through ProgramFixture.Run, which takes several command
 * lines and returns one text that the asserts search. One test also checks what a control is shown
 * after an assignment made by command.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class AssignerCommandTests
    {
        [Fact]
        public void MakeAssignmentAssignsAControlThatThenShowsTheFunction()
        {
            _ = ProgramFixture.Instance;
            // Built first so that MakeAssignment can find a control with this name, regularity and
            // indexes.
            var control = new EventAssignerControl("Test.LedControl", AssignerRegularity.Special, 0, 1);
            LedValueEventArgs shown = null;
            control.DisplayChanged += (_, e) => shown = e as LedValueEventArgs;

            // The assignment names the control's id fields and then the function; LCons -d lists
            // the control together with its assignment, which the second assert reads.
            var output = ProgramFixture.Run("ASSigner MakeAssignment Test.LedControl Special 0 1 LedOn 159 0 0", "ASSigner LCons -d Test.LedControl", "ASSigner FCHist");

            Assert.Equal(LedStatus.On, shown?.LedStatus);
            Assert.Contains("Assigned to: Name:\"LedOn\"", output);
            // Once disposed, the control no longer turns up in the same listing.
            control.Dispose();
            Assert.Contains("0 found", ProgramFixture.Run("ASSigner LCons Test.LedControl"));
        }

        [Fact]
        public void AssignerReportsItsState()
        {
            // Many queries share one run; each assert only needs its text to appear somewhere in
            // the joined output.
            var output = ProgramFixture.Run("ASSigner STats", "ASSigner LFuncs LedO", "ASSigner LAtency Low", "ASSigner FIDStats", "ASSigner NFIDStats",
                "ASSigner ShowTOuched", "ASSigner Touch -n 2", "ASSigner LAtency Normal");

            Assert.Contains("Number of functions [", output);
            Assert.Contains("\"LedOff\"", output);
            Assert.Contains("2 found", output);
            Assert.Contains("Latency mode [Low]", output);
            Assert.Contains("FunctionId cache:", output);
            Assert.Contains("NetworkFunctionId cache:", output);
        }

        [Fact]
        public void AssignerMessagesReachTheStatusBar()
        {
            var output = ProgramFixture.Run("ASSigner MESSage hello there");

            Assert.Contains("[Info] hello there", output);
        }

        [Fact]
        public void AssignerVariablesShareTheirValue()
        {
            // The last command sets a name that was never created and is expected to report it as
            // not found.
            var output = ProgramFixture.Run("AssignerVariable Test Create shared", "AssignerVariable Test Set shared 42", "AssignerVariable Test Show",
                "AssignerVariable Test Set missing 1");

            Assert.Contains("Variable \"shared\" is now set to \"42\"", output);
            Assert.Contains("Name: \"shared\" Value: \"42\"", output);
            Assert.Contains("No variable called \"missing\" found", output);
        }
    }
}
