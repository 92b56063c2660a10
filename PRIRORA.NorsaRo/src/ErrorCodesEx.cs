namespace PRIRORA.NorsaRo
{
    /// <summary>
    /// provides the list of extended error codes
    /// </summary>
    public static class ErrorCodesEx
    {
        /// <summary>
        /// this ack code indicates a problem with graphic operation
        /// </summary>
        public const ushort ERROR_CODE_GRAPHICS_ERROR = 420;
    }
}
