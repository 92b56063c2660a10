namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// The UC1 extended functions layout sub-modes
    /// </summary>
    /// <remarks>Underlying byte type required by Evratix</remarks>
    public enum NcUc1GraphicsExtendedFunctionsLayoutSubMode : byte
    {
        /// <summary>
        /// Idle submode
        /// </summary>
        IDLE = 0,

        /// <summary>
        /// Channel menu expand upper submode
        /// </summary>
        CHANNEL_MENU_EXPAND_UPPER = 1,

        /// <summary>
        /// Channel readout expose submode
        /// </summary>
        CHAN_READOUT_EXPOSE = 2
    }
}
