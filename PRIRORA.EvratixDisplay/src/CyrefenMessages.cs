/*
 * Named byte codes, 100 to 106, for USB graphics, bitmap-block, object-value, mouse and keyboard
 * messages.
 */
namespace PRIRORA.EvratixDisplay
{
    public static class CyrefenMessages
    {
        /// <summary>
        /// Being const, these values are compiled into calling code, so changing one requires
        /// rebuilding its callers.
        /// </summary>
        public const byte USB_RGB_DISPLAY_GRAPHICS = 100;
        public const byte USB_SEND_16BIT_RGB_BMP_BLOCK = 101;
        public const byte USB_SEND_GRAPHICS_OBJECT_VALUES = 102;
        public const byte USB_SEND_MOUSE_CONTROL = 105;
        public const byte USB_SEND_KEYBOARD_CONTROL = 106;
    }
}
