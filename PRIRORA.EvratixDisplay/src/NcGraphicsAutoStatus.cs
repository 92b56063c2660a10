namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Enum to hold the auto status values
    /// </summary>
    public enum NcGraphicsAutoStatus : int
    {
        /// <summary>
        /// Automation blank
        /// </summary>
        Blank = 0,

        /// <summary>
        /// Automation mode off
        /// </summary>
        Off = 1,

        /// <summary>
        /// Automation writing
        /// </summary>
        Write = 2,

        /// <summary>
        /// Automation read
        /// </summary>
        Read = 3,

        /// <summary>
        /// Automation latch
        /// </summary>
        Latch = 4,

        /// <summary>
        /// Automation touch
        /// </summary>
        Touch = 5,

        /// <summary>
        /// Automation trim write
        /// </summary>
        TrimWrite = 6,
        
        /// <summary>
        /// Automation trim read
        /// </summary>
        TrimRead = 7,

        /// <summary>
        /// Automation trim latch
        /// </summary>
        TrimLatch = 8,

        /// <summary>
        /// Automation trim touch
        /// </summary>
        TrimTouch = 9
    }
}
