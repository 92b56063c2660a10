namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Error messages for the evratix display
    /// </summary>
    public static class CyrefenErrorMessages
    {
        /// <summary>
        /// Invalid command message
        /// </summary>
        public const byte INVALID_COMMAND = 1;

        /// <summary>
        /// Command FIFO full
        /// </summary>
        public const byte COMMAND_FIFO_FULL = 2;

        /// <summary>
        /// Invalid display address message
        /// </summary>
        public const byte INVALID_DISPLAY_ADDRESS = 3;

        /// <summary>
        /// Invalid BMP cache address message
        /// </summary>
        public const byte INVALID_BMP_CACHE_ADDRESS = 4;
    }
}
