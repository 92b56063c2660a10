namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Entries of the UF1 large screen's meter plugin string array, by their index.
    /// </summary>
    public enum Uf1LargeDisplayIDs : byte
    {
        AnalogueMeterDualFormat = 5,
    }
}
