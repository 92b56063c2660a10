using PRIRORA.NetworkTypes;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    /// Limits of the system: how many tiles of each type the program takes, as the regularity
    /// whose regulars number them (one regular a tile).
    /// </summary>
    public static class Constants
    {
        public const AssignerRegularity limitTile0Count = AssignerRegularity.Tile;
        public const AssignerRegularity limitTile1Count = AssignerRegularity.Tile;
        public const AssignerRegularity limitTile2Count = AssignerRegularity.Tile;
        public const AssignerRegularity limitTile5Count = AssignerRegularity.Tile;
    }
}
