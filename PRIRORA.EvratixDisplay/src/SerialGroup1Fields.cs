/*
 * Names the fields of a NucleusX strip screen as bytes, each taking its number from the matching
 * NcUf8GraphicsObject constant, so a field and its screen object always share one number.
 */
namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Fields of a NucleusX strip screen (the numbers of NcUf8GraphicsObject).
    /// </summary>
    public enum SerialGroup1Fields : byte
    {
        /// <summary>
        /// The enum is a byte, so each NcUf8GraphicsObject number used here must fit 0 to 255.
        /// </summary>
        LayoutMode = NcUf8GraphicsObject.GOBJ_LAYOUT_MODE,
        TopMode = NcUf8GraphicsObject.GOBJ_TOP_MODE,
        TopPrePost = NcUf8GraphicsObject.GOBJ_TOP_PRE_POST,
        TopMute = NcUf8GraphicsObject.GOBJ_TOP_MUTE,
        TopString = NcUf8GraphicsObject.GOBJ_TOP_STRING,
        TopStrSel = NcUf8GraphicsObject.GOBJ_TOP_STR_SEL,
        /// <summary>
        /// Named for highlighting, but it carries the number of the mid zone's active object.
        /// </summary>
        MidZoneHighlighted = NcUf8GraphicsObject.GOBJ_MID_ZONE_ACTIVE,
        Rec = NcUf8GraphicsObject.GOBJ_REC,
        Uf1AutoMode = NcUf8GraphicsObject.GOBJ_AUTO_MODE,
        MeterData = NcUf8GraphicsObject.GOBJ_METER_DATA,
        MeterPeak = NcUf8GraphicsObject.GOBJ_METER_PEAK,
        TrackNameString = NcUf8GraphicsObject.GOBJ_TRK_NAME,
        FaderDbString = NcUf8GraphicsObject.GOBJ_FADER_DB,
        LowZoneMode = NcUf8GraphicsObject.GOBJ_LOW_ZONE_MODE,
        LowString = NcUf8GraphicsObject.GOBJ_LOW_STR,
        LowZoneBarValue = NcUf8GraphicsObject.GOBJ_LOWBAR_DATA,
        TopZoneOn = NcUf8GraphicsObject.GOBJ_TOP_ZONE_ON,
        MidZoneOn = NcUf8GraphicsObject.GOBJ_MID_ZONE_ON,
        DbLabelOn = NcUf8GraphicsObject.GOBJ_DB_LABEL_ON,
        Uf1AutoStatus = NcUf8GraphicsObject.GOBJ_AUTO_STATUS,
        ChanSlotString = NcUf8GraphicsObject.GOBJ_CHAN_SLOT_STR,
        CompMeterData = NcUf8GraphicsObject.GOBJ_COMP_METER_DATA,
        GateMeterData = NcUf8GraphicsObject.GOBJ_GATE_METER_DATA,
        ChannelTypeString = NcUf8GraphicsObject.GOBJ_CHAN_TYPE_STR,
        TopBgColour = NcUf8GraphicsObject.GOBJ_TOP_BG_COLOUR,
        Uf1LowZoneColourIndex = NcUf8GraphicsObject.GOBJ_LOWZONE_COLOUR_IDX,
    }
}
