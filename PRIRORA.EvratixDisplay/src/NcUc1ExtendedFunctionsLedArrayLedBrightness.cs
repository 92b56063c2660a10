namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Led array LED brightness types
    /// </summary>
    /// <remarks>Underlying byte type required</remarks>
    public enum NcUc1ExtendedFunctionsLedArrayLedBrightness : byte
    {
        ///<summary>
        /// LED off
        ///</summary>
        OFF = 0x00,

        ///<summary>
        /// LED low dim state
        ///</summary>
        LO_DIM = 0x01,

        ///<summary>
        /// LED high dim state
        ///</summary>
        HI_DIM = 0x02,

        ///<summary>
        /// LED on state
        ///</summary>
        ON = 0x03,
        Off = OFF,
        Bright = ON
    }
}
