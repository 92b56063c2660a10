namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Text drawing commands on one display (NcGraphicsMessages), by the width of the coordinates.
    /// </summary>
    public enum DisplayTextMsgParams : byte
    {
        DrawUShortTextToSpecificDisplay = NcGraphicsMessages.DRAW_TEXT,
        DrawByteTextToSpecificDisplay = NcGraphicsMessages.DRAW_TEXT_SD,
    }
}
