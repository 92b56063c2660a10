namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Auto mode for NucleusX Graphics
    /// </summary>
    public enum NcGraphicsAutoMode : int
    {
        /// <summary>
        /// Auto mode off
        /// </summary>
        Off = 0,

        /// <summary>
        /// Auto mode write
        /// </summary>
        Write = 1,

        /// <summary>
        /// Auto mode read
        /// </summary>
        Read = 2,

        /// <summary>
        /// Auto mode trim
        /// </summary>
        Trim = 3
    }
}
