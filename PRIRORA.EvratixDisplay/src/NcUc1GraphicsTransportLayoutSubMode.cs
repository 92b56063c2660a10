namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// The UC1 transport layout submodes
    /// </summary>
    public enum NcUc1GraphicsTransportLayoutSubMode : int
    {
        /// <summary>
        /// Idle layout sub-mode
        /// </summary>
        Idle = 0,

        /// <summary>
        /// Channel menu expand upper sub-mode
        /// </summary>
        ChannelMenuExpandUpper = 1,
    }
}
