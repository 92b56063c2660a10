namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Values of the plugin tile's confirm flag object.
    /// </summary>
    public enum NcUc1ConfirmFlag : byte
    {
        OFF_CONFIRM_FLAG_USE_AS_EXT_GAIN_GAIN_PAD_TO_STRING = 0,
        ON_SHOW_CONFIRM_FLAG = 1,
    }
}
