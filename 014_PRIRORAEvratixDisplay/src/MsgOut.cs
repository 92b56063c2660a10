namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Message codes of the Cyrefen display commands (CyrefenMessages).
    /// </summary>
    public enum MsgOut : byte
    {
        DrawCyrefenBlock = CyrefenMessages.USB_RGB_DISPLAY_GRAPHICS,
        SetMemory = CyrefenMessages.USB_SEND_16BIT_RGB_BMP_BLOCK,
    }
}
