namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Block drawing commands (NcGraphicsMessages): StreamPixels draws image memory into a box of one display.
    /// </summary>
    public enum DisplayBlockMessageParams : byte
    {
        StreamPixels = NcGraphicsMessages.DRAW_BITMAP_16BIT_SD,
    }
}
