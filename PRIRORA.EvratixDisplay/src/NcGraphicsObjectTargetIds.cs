namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Objects of the NucleusX large screen addressed through the Cyrefen graph operations group.
    /// </summary>
    public enum NcGraphicsObjectTargetIds : byte
    {
        LayoutMode = NcUf1LargeScreenGraphicsObject.GOBJ_LAYOUT_MODE,
        GraphData = NcUf1LargeScreenGraphicsObject.GOBJ_GRAPH_DATA,
    }
}
