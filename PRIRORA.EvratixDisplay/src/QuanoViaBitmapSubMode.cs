namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Sub modes for the bitmap display mode
    /// <remarks>Underlying byte type required for TypeConvert class. Default underlying type is int</remarks>
    /// </summary>
    public enum QuanoViaBitmapSubMode : byte
    {
        /// <summary>
        /// Shows the logo
        /// </summary>
        ShowLogo,

        /// <summary>
        /// Layer select
        /// </summary>
        LayerSelect
    }
}
