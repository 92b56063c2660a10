namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Message codes of the NucleusX graphics messages.
    /// </summary>
    public static class NcGraphicsMid
    {
        /// <summary>
        /// Graphics objects of a side display (a screen group and object id follow).
        /// </summary>
        public const byte GenericSideDisplay = (byte)SerialMessageId.NcGraphicsSet;
    }
}
