namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Command groups of the NucleusX generic side display messages (the large screen's group).
    /// </summary>
    public enum NcGraphicsCommandGroups : byte
    {
        CyrefenGraphOps = 1,
    }
}
