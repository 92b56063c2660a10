/*
 * Exercises the numbered-copy file store in one sequence of steps. Three writes leave only the two
 * newest numbered copies. A read returns the newest copy that the reader accepts. When the reader
 * throws FileCorruptException, that copy leaves the directory, a "_Corrupted_" log file appears,
 * and the read falls back to the next copy. Later steps check that a file merely shaped like a
 * copy is left alone, and that an unnumbered original ranks below every numbered copy.
 */
using System.IO;
using System.Linq;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.RobustFile;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class RobustFileTests
    {
        [Fact]
        public void WritesNumberedCopiesKeepsTheNewestTwoAndReadsTheNewestValidMovingACorruptOneAside()
        {
            // Reading the instance makes the shared fixture initialise before its Home path is
            // used.
            _ = ProgramFixture.Instance;
            var dir = Path.Combine(ProgramFixture.Home, "RobustFileTest");
            var path = Path.Combine(dir, "settings.cfg");
            foreach (var text in new[] { "one", "two", "three" })
            {
                RobustFile.WriteData(path, file => File.WriteAllText(file, text));
            }

            // The three writes made copies 1 to 3, and pruning removed copy 1; no unnumbered
            // settings.cfg was written. Ordinal sorting fixes the expected order.
            Assert.Equal(new[] { "settings_2.cfg", "settings_3.cfg" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(name => name));
            Assert.Equal("three", RobustFile.ReadData(path, File.ReadAllText));

            File.WriteAllText(Path.Combine(dir, "settings_3.cfg"), "garbage");
            var read = RobustFile.ReadData(path, file =>
            {
                var text = File.ReadAllText(file);
                // Throwing, rather than returning, is what tells the store this copy is corrupt.
                return text == "garbage" ? throw new FileCorruptException(file) : text;
            });

            Assert.Equal("two", read);
            // The rejected copy is gone from the directory, so a later read cannot pick it again.
            Assert.Equal(new[] { "settings_2.cfg" }, Directory.GetFiles(dir).Select(Path.GetFileName));
            Assert.Contains(Directory.GetFiles(SystemFilePaths.CurrentLogFileDir), file => file.EndsWith("_Corrupted_settings_3.cfg.log"));

            // A file whose name only starts like a numbered copy is neither read nor pruned.
            File.WriteAllText(Path.Combine(dir, "settings_backup.cfg"), "mine");
            RobustFile.WriteData(path, file => File.WriteAllText(file, "four"));
            Assert.Equal("four", RobustFile.ReadData(path, File.ReadAllText));
            Assert.Equal("mine", File.ReadAllText(Path.Combine(dir, "settings_backup.cfg")));

            // An unnumbered original is older than any numbered copy: it is read last and pruned first.
            File.WriteAllText(path, "original");
            Assert.Equal("four", RobustFile.ReadData(path, File.ReadAllText));
            RobustFile.WriteData(path, file => File.WriteAllText(file, "five"));
            // The write of "five" pruned the unnumbered original first, so the plain path no
            // longer exists.
            Assert.False(File.Exists(path));
            Assert.Equal("five", RobustFile.ReadData(path, File.ReadAllText));
        }
    }
}
