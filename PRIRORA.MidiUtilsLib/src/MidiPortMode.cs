namespace PRIRORA.MidiUtilsLib
{
    // This enum is suitable to be used across PRIRORA software as well as for
    // documentation purposes. MSID-1
    public enum MidiPortMode
    {
        None = 0,   // No MIDI is processed
        Daw = 1,    // The MIDI protocol for controling the DAW(PRIRORA devices like to call this CLI - Control Link Interface)
        Timecode = 2,// MIDI Timecode - The protocol using to sync timecode between the console and DAW
        Open = 3,   // Open, with no protocol chosen
        In = 4,     // Received MIDI is only shown (diagnostics)
        // Synonyms, one value per meaning: a port that processes no MIDI, and a DAW control port.
        Unassigned = None,
        Closed = None,
        Assigner = Daw,
        DawControlProtocolConnection = Daw,
    }

    /// <summary>
    /// Represents a byte in either the first, second, third or fourth positions of a
    /// Realtime SysEx message
    /// </summary>
    public enum MidiMsgId
    {
        Invalid         = 0,
        NoteOff         = 0x80,
        NoteOn          = 0x90,
        AfterTouch      = 0xA0,
        Controller      = 0xB0,
        ProgramChange   = 0xC0,
        ChannelPressure = 0xD0,
        PitchWheel      = 0xE0,
        /// <summary>
        /// The first byte of a quarter-frame message. The byte that follows holds the code and data
        /// nibbles.
        /// </summary>
        QuarterFrame    = 0xF1,	// Timecode - this message encodes one digit of a frame number
        Sysex           = 0xF0,
        SystemReset     = 0xFF,
        /// <summary>
        /// Above the byte range, so it can never collide with a received status byte.
        /// </summary>
        PriroraTxDelay      = 0xFFFF,
    }

    public enum SysexType
    {
        RealtimeSysex = 0,
        PriroraSysex = 1,
        DawSysex = 2,
        Unset = 3
    }
}
