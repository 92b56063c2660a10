/*
 * Checks the status bar commands on the shared program. An error message reaches the console, Spam
 * pushes it out of the queue, which then holds exactly 100 entries, and Resend prints those 100
 * again as Info messages.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class StatusBarTests
    {
        [Fact]
        public void MessagesReachTheConsoleAndTheQueueKeepsTheNewestHundredUntilResent()
        {
            var error = ProgramFixture.Run("StatusBar Error \"disk full\" Long", "StatusBar ShowQueue");
            // Its output is not checked; it only fills the queue.
            ProgramFixture.Run("StatusBar Spam");
            var queue = ProgramFixture.Run("StatusBar ShowQueue");
            var resent = ProgramFixture.Run("StatusBar Resend");

            Assert.Contains("[Error] disk full", error);
            Assert.Contains("is 'disk full'", error);
            Assert.Equal(100, Regex.Matches(queue, "Message at").Count);
            Assert.DoesNotContain("disk full", queue);
            Assert.Equal(100, Regex.Matches(resent, @"\[Info\] Spam message").Count);
        }
    }
}
