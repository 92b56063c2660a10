namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// The page a plugin tile screen shows, as its function sets it; PluginTileDisplay turns it into a layout mode. NoFunction: no function assigned.
    /// </summary>
    public enum NcUc1GraphicsMode : int
    {
        STATUS_PAGE = 0,
        CHANNEL_TYPE_MENU_ESC = 1,
        FULL_MENU = 2,
        PRESET_PAGE = 3,
        ROUTING_ORDER_ESC = 4,
        TRANSPORT_MODE = 5,
        EXTENDED_FUNCTIONS_MODE = 6,
        NoFunction = 255,
    }
}
