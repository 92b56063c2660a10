using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// The program's tile manager: the tile type ids it takes (0x20 PRIRORA 12, 0x21 its second
    /// version, 0x22 PRIRORA 2, 0x25 the Mx edition), the tile it makes for each type, numbered
    /// by its regular in the order the tiles come, and the configuration of a tile the tile
    /// information lists.
    /// </summary>
    public class ControlRoomCoreTileManager : EvratixTileManager
    {
        private static readonly Dictionary<int, TileType> s_tileTypes = new Dictionary<int, TileType>
        {
            { 0x20, TileType.PRIRORA12 },
            { 0x21, TileType.PRIRORA12V2 },
            { 0x22, TileType.PRIRORA2 },
            { 0x25, TileType.PRIRORA12V2Mx },
        };

        protected override void AddTerminalCommands(CmdLevel level)
        {
            base.AddTerminalCommands(level);
            level.AddCmd(new Cmd("FakeATile", "Connects a simulated tile of a type (decimal tile type id) with a serial", FakeATile,
                new MandatoryArgument("tileTypeId", "The tile type id, in decimal (32 PRIRORA 12, 33 PRIRORA 12 V2, 34 PRIRORA 2, 37 PRIRORA 12 V2 Mx)"),
                new MandatoryArgument("serial", "The serial of the simulated tile")));
        }

        protected override bool IsSupportedTileId(int pendingTileTypeId)
        {
            return s_tileTypes.ContainsKey(pendingTileTypeId);
        }

        public override TileType TileTypeIdToTileType(int tileTypeId)
        {
            return s_tileTypes.TryGetValue(tileTypeId, out var tileType) ? tileType : TileType.Unknown;
        }

        public override List<PriroraDevice> GetDevicesOfType(TileType tileType)
        {
            return Devices().Where(device => TileTypeIdToTileType(device.TileId) == tileType).ToList();
        }

        protected override EvratixTile CreateTileForTileType(TileType tileType)
        {
            var tileId = s_tileTypes.FirstOrDefault(entry => entry.Value == tileType).Key;
            var tileRegular = AssignerRegularity.Tile.Min() + Devices().Count;
            switch (tileType)
            {
                case TileType.PRIRORA12:
                    return new Prirora12Tile(tileId, this, tileRegular);
                case TileType.PRIRORA12V2:
                    return new Prirora12V2Tile(tileId, this, tileRegular);
                case TileType.PRIRORA2:
                    return new Prirora2Tile(tileId, this, tileRegular);
                case TileType.PRIRORA12V2Mx:
                    return new Prirora12V2MxTile(tileId, this, tileRegular);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The tile information's callback for a listed tile: the tile follows the test mode.
        /// </summary>
        public TileAssignment CreateTileAssignment(TileValueEventArgs tileValue)
        {
            var tile = Devices().OfType<EvratixTile>().FirstOrDefault(device => device.InstanceId == tileValue.TileId);
            return tile == null ? null : new EvratixTileAssignment(tileValue.TileId, tile);
        }
    }
}
