namespace PRIRORA.DawControl
{
    /// <summary>
    /// MIDI channel numbers used by protocols that don't address a channel of their own.
    /// </summary>
    public static class MidiOnly
    {
        /// <summary>
        /// HUI sends everything on the first MIDI channel (0 on the wire).
        /// </summary>
        public const int UnknownMidiChannel0 = 0;
    }
}
