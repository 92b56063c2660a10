namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Bitmaps a NucleusX screen shows in its bitmap layout.
    /// </summary>
    public enum NcGraphicsBitmapLayoutSubMode : byte
    {
        Identify = 0,
        LayerSel = 1,
    }
}
