namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Flags OR'd into the plugin tile's routing order byte.
    /// </summary>
    [System.Flags]
    public enum NcUc1ExtendedRoutingOrder : byte
    {
        EXT_SIDECHAIN = 0x80,
    }
}
