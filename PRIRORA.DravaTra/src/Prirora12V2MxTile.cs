using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// The Mx edition of the second PRIRORA 12: eight strips.
    /// </summary>
    public class Prirora12V2MxTile : StripTile
    {
        public Prirora12V2MxTile(int tileId, PriroraDeviceManager tileManager, int tileRegular)
            : base(tileId, TileType.PRIRORA12V2Mx, tileManager, tileRegular, 8)
        {
        }

        /// <summary>
        /// The UF1 screens, as on the second PRIRORA 12.
        /// </summary>
        protected override void CreateDisplays()
        {
            AddUf1SmallDisplay(0, FirstStripRegular);
            AddUf1LargeDisplay(0, FirstStripRegular);
        }
    }
}
