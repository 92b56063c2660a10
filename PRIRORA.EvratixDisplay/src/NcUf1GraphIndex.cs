namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Specifies which graph to display
    /// </summary>
    /// <remarks>
    /// Underlying byte type required by Evratix code
    /// </remarks>
    public enum NcUf1GraphIndex : byte
    {
        /// <summary>
        /// No graph to display
        /// </summary>
        GRAPH_INDEX_NONE = 0,

        /// <summary>
        /// Display the EQ curve
        /// </summary>
        GRAPH_INDEX_EQ = 1,

        /// <summary>
        /// Display the Lissajous curve
        /// </summary>
        GRAPH_INDEX_LISSAJOUS = 2,

        /// <summary>
        /// Display the RTA curve
        /// </summary>
        GRAPH_INDEX_RTA = 3
    }
}
