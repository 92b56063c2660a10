using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// The second version of the PRIRORA 12 tile: eight strips.
    /// </summary>
    public class Prirora12V2Tile : StripTile
    {
        public Prirora12V2Tile(int tileId, PriroraDeviceManager tileManager, int tileRegular)
            : base(tileId, TileType.PRIRORA12V2, tileManager, tileRegular, 8)
        {
        }

        /// <summary>
        /// The UF1 screens: the small one for the first strip, the large one over the first four.
        /// </summary>
        protected override void CreateDisplays()
        {
            AddUf1SmallDisplay(0, FirstStripRegular);
            AddUf1LargeDisplay(0, FirstStripRegular);
        }
    }
}
