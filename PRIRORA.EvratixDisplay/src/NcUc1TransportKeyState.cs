namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Enum that holds the values for multiple transport key state messages
    /// </summary>
    /// <remarks>Underlying type byte due to evratix code defining this value as a byte</remarks>
    [System.Flags]
    public enum NcUc1TransportKeyState : byte
    {
        /// <summary>
        /// Stop key state
        /// </summary>
        STOP = 0x01,

        /// <summary>
        /// Play key state
        /// </summary>
        PLAY = 0x02
    }
}
