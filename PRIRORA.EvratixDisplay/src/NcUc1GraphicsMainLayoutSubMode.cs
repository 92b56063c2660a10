namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// The UC1 main layout submodes
    /// </summary>
    public enum NcUc1GraphicsMainLayoutSubMode : int
    {
        /// <summary>
        /// Idle main layout submode
        /// </summary>
        Idle = 0,

        /// <summary>
        /// Channel menu expand upper submode
        /// </summary>
        ChannelMenuExpandUpper = 1,

        /// <summary>
        /// Bus comp menu expand lower submode
        /// </summary>
        BusCompMenuExpandLower = 2
    }
}
