namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Messages for the NucleusX Graphics UDP
    /// </summary>
    public static class NcGraphicsMessages
    {
        /// <summary>
        /// Init displays message
        /// </summary>
        public const byte INIT_DISPLAYS = 0;

        /// <summary>
        /// Display address message
        /// </summary>
        public const byte DISPLAY_ADDRESS = 1;

        /// <summary>
        /// Set colour 16bit depth
        /// </summary>
        public const byte SET_COLOUR_16BIT_DEPTH = 11;

        /// <summary>
        /// Draw box message
        /// </summary>
        public const byte DRAW_BOX = 12;

        /// <summary>
        /// Draw box scattered data message
        /// </summary>
        public const byte DRAW_BOX_SD = 13;

        /// <summary>
        /// Draw text message
        /// </summary>
        public const byte DRAW_TEXT = 14;

        /// <summary>
        /// Draw text scattered data
        /// </summary>
        public const byte DRAW_TEXT_SD = 15;

        /// <summary>
        /// Draw bitmap message
        /// </summary>
        public const byte DRAW_BITMAP = 16;

        /// <summary>
        /// Draw bitmap 16-bit scattered data message
        /// </summary>
        public const byte DRAW_BITMAP_16BIT_SD = 17;

        /// <summary>
        /// Set graphic object parameters
        /// </summary>
        public const byte SET_GRAPHIC_OBJECT_PARAMETERS = 18;
        
        /// <summary>
        /// Update graphic objects
        /// </summary>
        public const byte UPDATE_GRAPHIC_OBJECT_VALUES = 19;
    }
}
