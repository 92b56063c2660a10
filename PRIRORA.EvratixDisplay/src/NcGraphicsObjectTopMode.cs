namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Top mode for NucleusX Graphics
    /// </summary>
    public enum NcGraphicsObjectTopMode : int
    {
        /// <summary>
        /// Off mode
        /// </summary>
        Off = 0,

        /// <summary>
        /// Pre/Post mode
        /// </summary>
        PostPre = 1,

        /// <summary>
        /// Mute mode
        /// </summary>
        Mute = 2,

        /// <summary>
        /// White text string mode
        /// </summary>
        WhiteTextString = 3,

        /// <summary>
        /// Submode specific mode
        /// </summary>
        SubmodeSpecific = 4,

        /// <summary>
        /// User colour text string mode
        /// </summary>
        UserColourTextString = 5
    }
}
