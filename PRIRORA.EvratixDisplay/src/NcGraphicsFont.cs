namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Font enum for the NcGraphics display
    /// </summary>
    /// <remarks>Underlying type must be byte to avoid issues with temporary variable storage</remarks>
    public enum NcGraphicsFont : byte
    {
        /// <summary>
        /// Serif bold 14
        /// </summary>
        SERIF_BOLD_14 = 1,

        /// <summary>
        /// DejaVu Sans bold 16
        /// </summary>
        DEJAVU_SANS_BOLD_16 = 2,

        /// <summary>
        /// DejaVu Sans bold 14
        /// </summary>
        DEJAVU_SANS_BOLD_14 = 3,

        /// <summary>
        /// DejaVu Sans bold 10
        /// </summary>
        DEJAVU_SANS_BOLD_10 = 4,
    }
}
