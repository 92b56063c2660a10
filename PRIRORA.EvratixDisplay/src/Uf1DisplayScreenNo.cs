namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Screens a UF1 screen shows by number; 255 is reserved for the screen saver.
    /// </summary>
    public enum Uf1DisplayScreenNo : byte
    {
        Reserved255 = 255,
    }
}
