using PRIRORA.ControlSurfaceInfo;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// A configured tile: when the test mode goes on or off, its controls go to the test
    /// functions or back to their normal ones.
    /// </summary>
    public class EvratixTileAssignment : TileAssignment
    {
        private readonly EvratixTile m_tile;

        public EvratixTileAssignment(int tileId, EvratixTile tile)
            : base(tileId)
        {
            m_tile = tile;
        }

        protected override void DoAssignment()
        {
            m_tile.AssignControls(InTestMode);
        }
    }
}
