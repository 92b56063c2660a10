namespace PRIRORA.DawControl
{
    /// <summary>
    /// Keeps the HUI timecode display: the digits from the timecode SysEx and the display format
    /// from the format lamps (bars/beats shows '|' separators, the others ':').
    /// </summary>
    public class HuiTimecodeMessageProcessor
    {
        public enum Format
        {
            Smpte,
            FeetFrames,
            BarBeats,
        }

        private readonly HuiTimecodeStringGenerator m_stringGenerator = new HuiTimecodeStringGenerator();

        public void SetFormatLedState(Format format, bool ledOn)
        {
            if (format == Format.BarBeats)
            {
                m_stringGenerator.SetBarBeatsMode(ledOn);
            }
        }

        /// <summary>
        /// data is the SysEx without its F0 and F7, the digits from index 6 on.
        /// </summary>
        public void ProcessTimecodeSysEx(byte[] data)
        {
            m_stringGenerator.UpdateTimecodeStringFromSysExData(data);
        }

        /// <summary>
        /// The ten display characters; without raw, the blanks around them are trimmed.
        /// </summary>
        public string GetCurrentTimecodeString(bool raw = false)
        {
            var timecodeString = m_stringGenerator.GetCurrentTimecodeString();
            return raw ? timecodeString : timecodeString.Trim();
        }
    }
}
