namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// The objects on the screen
    /// </summary>
    /// <remarks>This enum uses byte as the underlying type because the Evratix way of
    /// sending an update graphic object values message requires it</remarks>
    public enum NcUf1LargeScreenGraphicsObject : byte
    {
        /// <summary>
        /// The layout mode
        /// </summary>
        GOBJ_LAYOUT_MODE = 0,

        /// <summary>
        /// The top mode selection
        /// </summary>
        GOBJ_TOP_MODE = 1,

        /// <summary>
        /// The pre/post select
        /// </summary>
        GOBJ_PRE_POST_SEL = 2,

        /// <summary>
        /// The mute select
        /// </summary>
        GOBJ_MUTE_SEL = 3,

        /// <summary>
        /// The top string
        /// </summary>
        GOBJ_TOP_STRING = 4,

        /// <summary>
        /// The top string select
        /// </summary>
        GOBJ_TOP_STR_SEL = 5,

        /// <summary>
        /// The track name
        /// </summary>
        GOBJ_TRK_NAME = 11,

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
        /// The auto status value
        /// </summary>
        GOBJ_AUTO_STATUS = 19,

        /// <summary>
        /// The comp meter data
        /// </summary>
        GOBJ_METER_COMP = 21,

        /// <summary>
        /// The gate meter data
        /// </summary>
        GOBJ_METER_GATE = 22,

        /// <summary>
        /// Channel type colour and pin-point bar meter data
        /// </summary>
        GOBJ_TOP_BG_COLOUR = 24,

        /// <summary>
        /// The timecode data
        /// </summary>
        GOBJ_TIMECODE_DATA = 25,

        /// <summary>
        /// The mid zone mode
        /// </summary>
        GOBJ_MID_ZONE_MODE = 26,

        /// <summary>
        /// The select assignment string
        /// </summary>
        GOBJ_SEL_ASSIGN_STR = 27,

        /// <summary>
        /// The string array
        /// </summary>
        GOBJ_STR_ARRAY_DATA = 28,

        /// <summary>
        /// The string array selected
        /// </summary>
        GOBJ_STR_ARRAY_SEL = 29,

        /// <summary>
        /// The string array activated flag
        /// </summary>
        GOBJ_STR_ARRAY_ACTIVE = 30,

        /// <summary>
        /// The scrollbar pos
        /// </summary>
        GOBJ_SCROLLBAR_POS = 31,

        /// <summary>
        /// The solo activated flag
        /// </summary>
        GOBJ_SOLO_ACTIVE = 32,

        /// <summary>
        /// The low zone colour index
        /// </summary>
        GOBJ_LOWZONE_COLOUR_IDX = 33,

        /// <summary>
        /// The graph to display
        /// </summary>
        GOBJ_GRAPH_DATA = 34,

        /// <summary>
        /// Set the graph RAM block to persist across fader sessions
        /// </summary>
        GOBJ_GRAPH_PERSIST_FS = 35,

        /// <summary>
        /// Set the EQ graph band #N to display in highlighted colour
        /// </summary>
        GOBJ_GRAPH_HIGHLIGHT = 36,

        /// <summary>
        /// The RMS meter data
        /// RTA render object: FFT data array
        /// </summary>
        GOBJ_MTR_RMS_DATA = 37,

        /// <summary>
        /// The peak meter data
        /// RTA render object: RTA data array index
        /// </summary>
        GOBJ_MTR_PEAK_DATA = 38,

        /// <summary>
        /// The peak hold colour, goes orange for RTA render object
        /// </summary>
        GOBJ_MTR_PEAK_HOLD = 39,

        /// <summary>
        /// The overload colour; goes purple for RTA render object
        /// </summary>
        GOBJ_MTR_OVERLOAD = 40,

        /// <summary>
        /// The low zone arrows
        /// </summary>
        GOBJ_LOWZONE_ARROWS = 41,

        /// <summary>
        /// Sets the meter slider range
        /// </summary>
        GOBJ_SET_MTR_RANGE = 42,
    }
}
