namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// The objects on the screen
    /// </summary>
    /// <remarks>This enum uses byte as the underlying type because the Evratix way of
    /// sending an update graphic object values message requires it</remarks>
    public enum NcUf8GraphicsObject : byte
    {
        /// <summary>
        /// The layout mode
        /// </summary>
        GOBJ_LAYOUT_MODE = 0,

        /// <summary>
        /// The top mode
        /// </summary>
        GOBJ_TOP_MODE = 1,

        /// <summary>
        /// The Top pre/post data
        /// </summary>
        GOBJ_TOP_PRE_POST = 2,

        /// <summary>
        /// The Top mute select
        /// </summary>
        GOBJ_TOP_MUTE = 3,

        /// <summary>
        /// The top string
        /// </summary>
        GOBJ_TOP_STRING = 4,

        /// <summary>
        /// The top string select
        /// </summary>
        GOBJ_TOP_STR_SEL = 5,

        /// <summary>
        /// The mid zone active flag
        /// </summary>
        GOBJ_MID_ZONE_ACTIVE = 6,

        /// <summary>
        /// The record flag
        /// </summary>
        GOBJ_REC = 7,

        /// <summary>
        /// The auto mode
        /// </summary>
        GOBJ_AUTO_MODE = 8,

        /// <summary>
        /// The meter data
        /// </summary>
        GOBJ_METER_DATA = 9,

        /// <summary>
        /// The meter peak data
        /// </summary>
        GOBJ_METER_PEAK = 10,

        /// <summary>
        /// The track name
        /// <remarks>Can use in mid zone</remarks>
        /// </summary>
        GOBJ_TRK_NAME = 11,

        /// <summary>
        /// The fader DB
        /// </summary>
        GOBJ_FADER_DB = 12,

        /// <summary>
        /// The low zone mode
        /// </summary>
        GOBJ_LOW_ZONE_MODE = 13,

        /// <summary>
        /// The low string
        /// </summary>
        GOBJ_LOW_STR = 14,

        /// <summary>
        /// The low bar data
        /// </summary>
        GOBJ_LOWBAR_DATA = 15,

        /// <summary>
        /// The top zone on flag
        /// </summary>
        GOBJ_TOP_ZONE_ON = 16,

        /// <summary>
        /// The mid zone on flag
        /// </summary>
        GOBJ_MID_ZONE_ON = 17,

        /// <summary>
        /// The dB label on flag
        /// </summary>
        GOBJ_DB_LABEL_ON = 18,

        /// <summary>
        /// The auto status flag
        /// </summary>
        GOBJ_AUTO_STATUS = 19,

        /// <summary>
        /// The channel slot string
        /// </summary>
        GOBJ_CHAN_SLOT_STR = 20,

        /// <summary>
        /// The Comp meter data
        /// </summary>
        GOBJ_COMP_METER_DATA = 21,

        /// <summary>
        /// The gate meter data
        /// </summary>
        GOBJ_GATE_METER_DATA = 22,

        /// <summary>
        /// The channel type string
        /// </summary>
        GOBJ_CHAN_TYPE_STR = 23,

        /// <summary>
        /// Top Bg Colour
        /// </summary>
        GOBJ_TOP_BG_COLOUR = 24,

        /// <summary>
        /// The low zone colour index
        /// </summary>
        GOBJ_LOWZONE_COLOUR_IDX = 33,
    }
}
