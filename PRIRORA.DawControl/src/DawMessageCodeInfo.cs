namespace PRIRORA.DawControl
{
    /// <summary>
    /// The MIDI code of a message for one protocol, and whether the DAW answers it with the new
    /// state. int.MaxValue as code marks a message the DAW doesn't support.
    /// </summary>
    public class DawMessageCodeInfo
    {
        public DawMessageCodeInfo(int midiCode, bool tallyExpected = false)
        {
            MidiCode = midiCode;
            TallyExpected = tallyExpected;
        }

        public int MidiCode { get; }

        public bool TallyExpected { get; }

        public bool IsSupported => MidiCode != int.MaxValue;
    }
}
