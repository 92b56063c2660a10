namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// The UC1 routing layout sub-modes
    /// </summary>
    /// <remarks>Underlying byte type required by Evratix</remarks>
    public enum NcUc1GraphicsRoutingLayoutSubMode : byte
    {
        /// <summary>
        /// Idle sub-mode
        /// </summary>
        IDLE = 0,

        /// <summary>
        /// Channel readout expose sub-mode
        /// </summary>
        CHAN_READOUT_EXPOSE = 1
    }
}
