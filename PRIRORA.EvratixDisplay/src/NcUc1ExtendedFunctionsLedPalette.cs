namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Enum holding the LED colour values for the extended functions LED
    /// palette (defines the text colour) message.
    /// 
    /// Underlying type must be byte due to the way the Evratix code handles the enum
    /// i.e. it uses a byte to hold the value and never resets the rest of the bits to zero
    /// when passed this value.
    /// </summary>
    public enum NcUc1ExtendedFunctionsLedPalette : byte
    {
        ///<summary>
        /// LED OFF colour
        ///</summary>
        ///<remarks> LED toggle assignment colours </remarks>
        OFF = 0x00,

        ///<summary>
        /// Dim state colour
        ///</summary>
        DIM = 0x01,

        ///<summary>
        /// On state colour
        ///</summary>
        ON = 0x02
    }
}
