namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// The image drawing command of a display block (NcGraphicsMessages' number): pixels streamed
    /// from the tile's image memory into a box given in byte coordinates.
    /// </summary>
    public enum DisplayBlockMessageParams : byte
    {
        StreamPixels = NcGraphicsMessages.DRAW_BITMAP_16BIT_SD,
    }
}
