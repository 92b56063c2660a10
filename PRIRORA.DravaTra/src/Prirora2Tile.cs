using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// The PRIRORA 2 tile: two strips, whose faders sense touch and calibrate it.
    /// </summary>
    public class Prirora2Tile : StripTile
    {
        public Prirora2Tile(int tileId, PriroraDeviceManager tileManager, int tileRegular)
            : base(tileId, TileType.PRIRORA2, tileManager, tileRegular, 2)
        {
        }

        protected override bool RequiresFaderTouchCalibration => true;

        /// <summary>
        /// The plugin tile screen.
        /// </summary>
        protected override void CreateDisplays() => AddPluginTileDisplay(FirstStripRegular);
    }
}
