/*
 * Names layout modes for the graphics display as enum values.
 */
namespace PRIRORA.EvratixDisplay
{
    public enum NcUf8GraphicsLayoutMode
    {
        Bitmap, Hui, Mcu, Plugin,
        /// <summary>
        /// Bitmap through Plugin get 0 to 3 implicitly; these two are set explicitly.
        /// </summary>
        Message = 0x80, ScreenSaver = 0x81
    };
}
