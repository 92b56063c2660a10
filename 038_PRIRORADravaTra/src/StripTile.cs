using System.Collections.Generic;
using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// A tile made of one strip sub-tile, with an analogue meter per strip. The tile's regular
    /// (its number among the tiles) picks its strips and its DAW port.
    /// </summary>
    public abstract class StripTile : EvratixTile
    {
        private readonly StripSubTile m_strips;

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
            CreateDisplays();
        }

        protected override IEnumerable<EvratixSubTile> SubTiles => new[] { m_strips };

        public override void AssignControls(bool testMode)
        {
            m_strips.AssignControls(testMode);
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
