namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Block types carried in the first block of graph data (RTA data is 3, an EQ curve 1).
    /// </summary>
    public enum NcGraphicsParamIds : byte
    {
        TileGraphStereoBalanceAndCorrelation = 2,
    }
}
