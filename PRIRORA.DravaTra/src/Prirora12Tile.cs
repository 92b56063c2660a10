using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// The PRIRORA 12 tile: eight strips.
    /// </summary>
    public class Prirora12Tile : StripTile
    {
        public Prirora12Tile(int tileId, PriroraDeviceManager tileManager, int tileRegular)
            : base(tileId, TileType.PRIRORA12, tileManager, tileRegular, 8)
        {
        }

        /// <summary>
        /// A NucleusX screen above each strip.
        /// </summary>
        protected override void CreateDisplays() => AddNucleusXStripDisplays(8, FirstStripRegular);
    }
}
