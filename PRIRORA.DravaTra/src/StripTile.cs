using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.SegmentedDisplay;
using PRIRORA.EvratixDisplay.DisplayControls;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// A tile made of one strip sub-tile, with an analogue meter per strip, and a two-digit
    /// seven-segment display showing the tile's number (in test mode, the first strip's test
    /// fader as a bar of segments). The tile's regular (its number among the tiles) picks its
    /// strips and its DAW port.
    /// </summary>
    public abstract class StripTile : EvratixTile
    {
        private const int NumberDigits = 2;
        private const int SegmentsPerDigit = 8;

        private readonly StripSubTile m_strips;
        private readonly SegmentedDisplay m_numberDisplay;
        private readonly DisplayPositionAssignerControl m_numberControl;
        private readonly FunctionId m_numberFunctionId;
        private readonly FunctionId m_numberTestFunctionId;

        protected StripTile(int tileId, TileType tileType, PriroraDeviceManager tileManager, int tileRegular, int numStrips)
            : base(tileId, tileType, tileManager)
        {
            TileRegular = tileRegular;
            m_strips = new StripSubTile(this, numStrips, NumSwitches, NumRgbLeds, NumEncoders, NumFaders, NumMonoLeds, 0);
            AddSwitches(m_strips.NumSwitches);
            AddRgbLeds(m_strips.NumRgbLeds);
            AddEncoders(m_strips.NumEncoders);
            AddFaders(m_strips.NumFaders);
            AddMonoLeds(m_strips.NumMonoLeds);
            for (var strip = 0; strip < numStrips; strip++)
            {
                AddAnalogueMeter(StripSubTile.StripMeterInfo);
            }
            m_strips.Make(tileRegular);

            var firstSegment = NumMonoLeds;
            AddMonoLeds(NumberDigits * SegmentsPerDigit);
            m_numberDisplay = new SegmentedDisplay(Enumerable.Range(0, NumberDigits).Select(digit => MakeDigit(firstSegment + digit * SegmentsPerDigit)).ToArray(), false);
            m_numberControl = new DisplayPositionAssignerControl("Evratix.TileNumber", AssignerRegularity.Tile, tileRegular, 0, new[] { m_numberDisplay });
            AddControl(m_numberControl);
            m_numberFunctionId = new ReadonlyIntAssignerFunction("Evratix.TileNumber", AssignerRegularity.Tile, tileRegular, 0, tileRegular).Id;
            m_numberTestFunctionId = new FunctionId("TileTest.Fader", AssignerRegularity.StripNucleus, m_strips.FirstStripRegular(tileRegular), 0);
            CreateDisplays();
        }

        protected override IEnumerable<EvratixSubTile> SubTiles => new[] { m_strips };

        public override void AssignControls(bool testMode)
        {
            m_strips.AssignControls(testMode);
            m_numberDisplay.SetTestMode(testMode);
            Assigner.TheAssigner.AssignById(m_numberControl, testMode ? m_numberTestFunctionId : m_numberFunctionId);
            AssignDisplayControls(testMode);
        }

        /// <summary>
        /// The regular of the tile's first strip (StripNucleus); the others follow it.
        /// </summary>
        protected int FirstStripRegular => m_strips.FirstStripRegular(TileRegular);

        /// <summary>
        /// A digit of eight segments, numbered top, right top, right bottom, bottom, left bottom,
        /// left top, middle, decimal point.
        /// </summary>
        private SegmentedDigit MakeDigit(int firstSegment)
        {
            var segments = Enumerable.Range(firstSegment, SegmentsPerDigit).Select(MonoLedAtIndex).ToArray();
            return new SegmentedDigit(segments[0], segments[1], segments[2], segments[3], segments[4], segments[5], segments[6], segments[7]);
        }

        /// <summary>
        /// The hook for the tile's displays: the displays part creates them here (AddQuanoVias,
        /// then the display class for the screens: NucleusXStripDisplay, PluginTileDisplay,
        /// Uf1SmallDisplay or Uf1LargeDisplay), so their "Evratix.*" controls exist when the
        /// tile's controls are assigned.
        /// </summary>
        protected virtual void CreateDisplays()
        {
        }
    }
}
