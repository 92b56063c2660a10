namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Codes of the display messages a tile takes (CyrefenMessages' numbers): drawing commands in
    /// a block, and image data written into the tile's image memory.
    /// </summary>
    public enum MsgOut : byte
    {
        DrawCyrefenBlock = CyrefenMessages.USB_RGB_DISPLAY_GRAPHICS,
        SetMemory = CyrefenMessages.USB_SEND_16BIT_RGB_BMP_BLOCK,
    }
}
