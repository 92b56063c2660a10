namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// NCUF1 Display Low Bar colour mode enum.
    /// </summary>
    public enum NcUf1LowbarColourMode : int
    {
        /// <summary>
        /// Low bar normal colour (pre colour)
        /// </summary>
        /// <remarks>Orange</remarks>
        Normal = 0,

        /// <summary>
        /// Low bar Pre/Post colour
        /// </summary>
        /// <remarks>Blue</remarks>
        PrePost = 1,

        /// <summary>
        /// Low bar Mute colour
        /// </summary>
        /// <remarks>Dark Green</remarks>
        Mute = 2,

        /// <summary>
        /// Low bar highlight colour
        /// </summary>
        /// <remarks>Green</remarks>
        Highlight = 3
    }
}
