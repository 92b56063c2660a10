/*
 * Tests two display helpers. MeterFormatConverter.ProcessPrepareData folds a list of labelled,
 * positioned meter sources into at most a given number of bars. NamingSchemeCollection reports
 * whether it holds any schemes, and NamingScheme equality is checked by title. Sources builds the
 * prepare event from tuples, and Bars flattens the result to one string, so a single assert covers
 * a whole bar layout.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class DisplayUtilsTests
    {
        /// <summary>
        /// Each tuple becomes one SourceInfo in the Daw domain whose meter number is the tuple's
        /// index, so the numbers Bars prints are source indexes.
        /// </summary>
        private static MeterPrepareEventArgs Sources(params (string Label, FormatComponentType Type, double X, double Y)[] sources)
        {
            var prepare = new MeterPrepareEventArgs();
            for (var slot = 0; slot < sources.Length; slot++)
            {
                var (label, type, x, y) = sources[slot];
                prepare.SourceInfoList.Add(new MeterPrepareEventArgs.SourceInfo(new MeterEntry(MeterDomain.Daw, 0, slot), new MeterSourceFormattingInfo(label, type, x, y)));
            }
            return prepare;
        }

        /// <summary>
        /// Prints each bar as its label, a colon and its meter numbers, with spaces between bars; a
        /// bar L fed by sources 0 and 2 prints L:0,2.
        /// </summary>
        private static string Bars(List<MeterFormatConverter.SingleMeterBarInfo> bars) =>
            string.Join(" ", bars.Select(bar => bar.Label + ":" + string.Join(",", bar.MeterEntries.Select(e => e.MeterNum))));

        [Fact]
        public void MeterFormatConverterMapsSourcesToBars()
        {
            var p = FormatComponentType.Primary;
            var surround71 = Sources(("L", p, -1, 0), ("R", p, 1, 0), ("C", p, 0, 0), ("LFE", FormatComponentType.SubComponent, 0, 0),
                ("Lss", p, -1, 0.5), ("Rss", p, 1, 0.5), ("Lsr", p, -1, 1), ("Rsr", p, 1, 1));
            var surround51 = Sources(("L", p, -1, 0), ("R", p, 1, 0), ("C", p, 0, 0), ("LFE", FormatComponentType.SubComponent, 0, 0), ("Ls", p, -1, 1), ("Rs", p, 1, 1));
            var stereo = Sources(("Left", FormatComponentType.DbValue, -1, 0), ("Right", FormatComponentType.DbValue, 1, 0));

            // With six bars, 7.1 keeps L, R and C, shows the LFE as LF, and merges the side and
            // rear pair on each side into Ls and Rs. With four bars, 5.1 folds C and LFE into both
            // L and R. With two bars, the surrounds fold in as well.
            Assert.Equal("L:0 R:1 C:2 LF:3 Ls:4,6 Rs:5,7", Bars(MeterFormatConverter.ProcessPrepareData(6, surround71)));
            Assert.Equal("L:0,2,3 R:1,2,3 Ls:4 Rs:5", Bars(MeterFormatConverter.ProcessPrepareData(4, surround51)));
            Assert.Equal("L:0,2,3,4 R:1,2,3,5", Bars(MeterFormatConverter.ProcessPrepareData(2, surround51)));
            // Stereo keeps its own labels when there are enough bars; squeezed into one bar, both
            // sources share a bar with an empty label.
            Assert.Equal("Left:0 Right:1", Bars(MeterFormatConverter.ProcessPrepareData(4, stereo)));
            Assert.Equal(":0,1", Bars(MeterFormatConverter.ProcessPrepareData(1, stereo)));
        }

        [Fact]
        public void NamingSchemesAreOneByTitleAndTheCollectionSaysWhetherItHasAny()
        {
            var changes = new List<string>();
            var schemes = new NamingSchemeCollection();
            ((System.ComponentModel.INotifyPropertyChanged)schemes).PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

            schemes.Add(new NamingScheme { Title = "Desk" });
            schemes.Add(new NamingScheme { Title = "Stage" });
            schemes.Clear();

            Assert.Equal(new NamingScheme { Title = "Desk" }, new NamingScheme { Title = "Desk" });
            Assert.NotEqual(new NamingScheme { Title = "Desk" }, new NamingScheme { Title = "desk" });
            // Two adds and a clear give only two Any notifications, so not every change to the
            // collection announces Any.
            Assert.Equal(2, changes.Count(name => name == "Any"));
            Assert.False(schemes.Any);
        }
    }
}
