namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Message codes of the NucleusX graphics objects on a tile: a group (screen) id and a field id follow.
    /// </summary>
    public enum SerialMessageId : byte
    {
        NcGraphicsSet = 103,
    }
}
