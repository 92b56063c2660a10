namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// The text drawing commands of a display block (NcGraphicsMessages' numbers): coordinates as
    /// bytes, or as ushorts.
    /// </summary>
    public enum DisplayTextMsgParams : byte
    {
        DrawUShortTextToSpecificDisplay = NcGraphicsMessages.DRAW_TEXT,
        DrawByteTextToSpecificDisplay = NcGraphicsMessages.DRAW_TEXT_SD,
    }
}
