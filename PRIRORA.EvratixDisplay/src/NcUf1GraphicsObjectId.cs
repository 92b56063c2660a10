namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Objects of the UF1 large screen (the numbers of NcUf1LargeScreenGraphicsObject).
    /// </summary>
    public enum NcUf1GraphicsObjectId : byte
    {
        GobjLowbarData = NcUf1LargeScreenGraphicsObject.GOBJ_LOWBAR_DATA,
        GobjScrollbarPos = NcUf1LargeScreenGraphicsObject.GOBJ_SCROLLBAR_POS,
        GobjGraphData = NcUf1LargeScreenGraphicsObject.GOBJ_GRAPH_DATA,
        GobjLowzoneArrows = NcUf1LargeScreenGraphicsObject.GOBJ_LOWZONE_ARROWS,
        GobjSetMeterRange = NcUf1LargeScreenGraphicsObject.GOBJ_SET_MTR_RANGE,
    }
}
