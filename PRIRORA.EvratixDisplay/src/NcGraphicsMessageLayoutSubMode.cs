namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Message layout sub-modes
    /// </summary>
    public enum NcGraphicsMessageLayoutSubMode : int
    {
        /// <summary>
        /// Blank message
        /// </summary>
        Blank = 0,

        /// <summary>
        /// Waiting for DAW to connect message
        /// </summary>
        WaitingForDaw = 1,

        /// <summary>
        /// Layer set to none message
        /// </summary>
        LayerSetToNone = 2,

        /// <summary>
        /// Waiting for config message
        /// </summary>
        WaitingForConfig = 3,

        /// <summary>
        /// DAW disconnected message
        /// </summary>
        Disconnected = 4,

        /// <summary>
        /// HUI send: select a channel message
        /// </summary>
        Channel = 5,

        /// <summary>
        /// HUI send: select a group message
        /// </summary>
        Group = 6,

        /// <summary>
        /// Blank the whole screen
        /// </summary>
        AllBlank = 255
    }
}
