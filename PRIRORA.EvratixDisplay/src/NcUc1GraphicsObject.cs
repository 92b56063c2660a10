namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// The objects on the screen
    /// </summary>
    /// <remarks>This enum uses byte as the underlying type because the Evratix way of
    /// sending an update graphic object values message requires it</remarks>
    public enum NcUc1GraphicsObject : byte
    {
        /// <summary>
        /// The layout mode
        /// </summary>
        GOBJ_LAYOUT_MODE = 0,

        /// <summary>
        /// The top string
        /// </summary>
        GOBJ_TOP_STRING = 1,

        /// <summary>
        /// The channel menu data
        /// </summary>
        GOBJ_CHAN_MENU_DATA = 2,

        /// <summary>
        /// The channel control values
        /// </summary>
        GOBJ_CHAN_CTRL_VAL = 3,

        /// <summary>
        /// The comp menu data
        /// </summary>
        GOBJ_COMP_MENU_DATA = 4,

        /// <summary>
        /// The comp control values
        /// </summary>
        GOBJ_COMP_CTRL_VAL = 5,

        /// <summary>
        /// The full menu data
        /// </summary>
        GOBJ_FULL_MENU_DATA = 6,

        /// <summary>
        /// The return string
        /// </summary>
        GOBJ_RTN_STRING = 7,

        /// <summary>
        /// The scrollbar position
        /// </summary>
        GOBJ_SCROLLBAR_POS = 8,

        /// <summary>
        /// The confirm flag
        /// </summary>
        GOBJ_CONFIRM_FLAG = 9,

        /// <summary>
        /// The routing order
        /// </summary>
        GOBJ_ROUTING_ORDER = 10,

        /// <summary>
        /// The transport key state
        /// </summary>
        GOBJ_TRSPT_KEY_STATE = 11,

        /// <summary>
        /// The extended function LED piece colours
        /// </summary>
        GOBJ_EXTF_LED_PALETTE = 12,

        /// <summary>
        /// The extended functions LED array brightness
        /// </summary>
        GOBJ_EXTF_LED_ARRAY = 13,

        /// <summary>
        /// The extended functions level display string
        /// </summary>
        GOBJ_EXTF_LVL_STR = 14,

        /// <summary>
        /// The extended fuctions units string
        /// </summary>
        GOBJ_EXTF_UNITS_STR = 15,

        /// <summary>
        /// The channel type string
        /// </summary>
        GOBJ_CHAN_TYPE_STR = 16,

        /// <summary>
        /// Top Bg Colour
        /// </summary>
        GOBJ_TOP_BG_COLOUR = 17
    }
}
