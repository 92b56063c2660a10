namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Specifies which colour to use for the low zone
    /// </summary>
    public enum NcUf1SmallLcdLowZoneColour : int
    {
        /// <summary>
        /// Sets the colour based on the sub-mode
        /// </summary>
        SetBySubMode = 0,

        /// <summary>
        /// Sets the colour as what the default would be
        /// </summary>
        DefaultColour = 1
    }
}
