using System.Collections.Generic;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Looks up a DAW's MCU note codes both ways: message and strip to note, note to message and
    /// strip.
    /// </summary>
    public class McuNoteOnMidiCodeLookup
    {
        private readonly McuMidiCodeDictionary m_dictionary;
        private readonly Dictionary<int, ControlMessageAndIndex> m_messagesByNote = new Dictionary<int, ControlMessageAndIndex>();

        public McuNoteOnMidiCodeLookup(McuMidiCodeDictionary dictionary)
        {
            m_dictionary = dictionary;
            foreach (var entry in dictionary.Codes)
            {
                AddNotes(entry.Key, entry.Value);
            }

            // Where an addition shares a note with a standard message, the addition is what the
            // DAW means.
            foreach (var entry in dictionary.Additions)
            {
                AddNotes(entry.Key, entry.Value);
            }
        }

        private void AddNotes(DawControlMessage msg, DawMessageCodeInfo info)
        {
            if (!info.IsSupported)
            {
                return;
            }

            var numChannels = McuMidiCodeDictionary.StripMessages.Contains(msg) ? DawProtocolHandler.NumPortChannels : 1;
            for (var channel = 0; channel < numChannels; channel++)
            {
                m_messagesByNote[info.MidiCode + channel] = new ControlMessageAndIndex(msg, channel);
            }
        }

        /// <summary>
        /// int.MaxValue, with no tally, for a message this DAW doesn't have as a note.
        /// </summary>
        public int GetMidiNoteOnValueFromControlMessageAndChannel(DawControlMessage msg, int channel, out bool? tallyExpected)
        {
            if (m_dictionary.Codes.TryGetValue(msg, out var info) && info.IsSupported)
            {
                tallyExpected = info.TallyExpected;
                return McuMidiCodeDictionary.StripMessages.Contains(msg) ? info.MidiCode + channel : info.MidiCode;
            }

            tallyExpected = null;
            return int.MaxValue;
        }

        /// <summary>
        /// Null for a note that means nothing on this DAW.
        /// </summary>
        public ControlMessageAndIndex GetControlMessageForNoteOnValue(int note)
        {
            return m_messagesByNote.TryGetValue(note, out var controlMessageAndIndex) ? controlMessageAndIndex : null;
        }
    }
}
