namespace PRIRORA.MidiUtilsLib
{
    /// <summary>
    /// MIDI 1.0 status bytes that frame a system exclusive message.
    /// </summary>
    public enum MidiStatusByte : byte
    {
        SystemExclusive = 0xF0,
        EndOfSystemExclusivePackage = 0xF7,
    }
}
