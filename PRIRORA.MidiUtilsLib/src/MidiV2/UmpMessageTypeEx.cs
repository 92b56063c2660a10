namespace PRIRORA.MidiUtilsLib.MidiV2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Universal MIDI Protocol, message type extensions.
    /// </summary>
    public static class UmpMessageTypeEx
    {
        /// <summary>
        /// The message types.
        /// </summary>
        public static readonly HashSet<UmpMessageType> AllUmpMessageTypes = new HashSet<UmpMessageType>(Enum.GetValues(typeof(UmpMessageType)).Cast<UmpMessageType>());

        /// <summary>
        /// The supported UMP message types.
        /// </summary>
        public static readonly HashSet<UmpMessageType> SupportedUmpMessageTypes = new HashSet<UmpMessageType>
        {
            UmpMessageType.UtilityMessage,
            UmpMessageType.SystemRealTimeAndSystemCommonMessage,
            UmpMessageType.MidiV1ChannelVoiceMessage,
            UmpMessageType.DataMessageIncludingSystemExclusive,
            UmpMessageType.MidiV2ChannelVoiceMessage,
            UmpMessageType.DataMessage
        };

        /// <summary>
        /// The supported UMP message types of the kind that encapsulate a well-defined MIDI V1.0 message.
        /// </summary>
        public static readonly HashSet<UmpMessageType> SupportedUmpMidiV1MessageTypes = new HashSet<UmpMessageType>
        {
            UmpMessageType.SystemRealTimeAndSystemCommonMessage,
            UmpMessageType.MidiV1ChannelVoiceMessage,
            UmpMessageType.DataMessageIncludingSystemExclusive
        };

        /// <summary>
        /// The reserved UMP message types.
        /// </summary>
        public static readonly HashSet<UmpMessageType> ReservedUmpMessageTypes = new HashSet<UmpMessageType>
        {
            UmpMessageType.Reserved1,
            UmpMessageType.Reserved2,
            UmpMessageType.Reserved3,
            UmpMessageType.Reserved4,
            UmpMessageType.Reserved5,
            UmpMessageType.Reserved6,
            UmpMessageType.Reserved7,
            UmpMessageType.Reserved8,
            UmpMessageType.Reserved9,
            UmpMessageType.Reserved10
        };

        /// <summary>
        /// Maps each message type to the corresponding number of bytes in the payload.
        /// </summary>
        private static readonly Dictionary<UmpMessageType, int> s_umpByteLengthByMessageType
            = new Dictionary<UmpMessageType, int>
              {
                  { UmpMessageType.UtilityMessage, 4},
                  { UmpMessageType.SystemRealTimeAndSystemCommonMessage, 4},
                  { UmpMessageType.MidiV1ChannelVoiceMessage, 4},
                  { UmpMessageType.DataMessageIncludingSystemExclusive, 8},
                  { UmpMessageType.MidiV2ChannelVoiceMessage, 8},
                  { UmpMessageType.DataMessage, 16},
                  { UmpMessageType.Reserved1, 4},
                  { UmpMessageType.Reserved2, 4},
                  { UmpMessageType.Reserved3, 8},
                  { UmpMessageType.Reserved4, 8},
                  { UmpMessageType.Reserved5, 8},
                  { UmpMessageType.Reserved6, 12},
                  { UmpMessageType.Reserved7, 12},
                  { UmpMessageType.Reserved8, 16},
                  { UmpMessageType.Reserved9, 16},
                  { UmpMessageType.Reserved10, 16},
              };

        /// <summary>
        /// Gets a Dictionary of words, each containing 32 bits, indexed by UMP Message Type.
        /// E.g. If s_umpByteLengthByMessageType[UmpMessageType.UtilityMessage] == 4, it means
        ///     the Utility Message type has one word that encapsulates the entire message.
        ///  If s_umpByteLengthByMessageType[UmpMessageType.DataMessageIncludingSystemExclusive] == 8, it means
        ///     that message type is split between two consecutive words.
        ///     In such cases, UmpWordLengthByMessageType for that message type will then return 2 (= 8/4).
        /// </summary>
        public static Dictionary<UmpMessageType, int> UmpWordLengthByMessageType
        {
            // Word length is the byte length divided by 4, so 8 bytes give 2 words and 16 bytes
            // give 4.
            get
            {
                // A new dictionary is built on every access, so callers that hold onto it get a
                // copy that cannot affect the shared table.
                return s_umpByteLengthByMessageType.ToDictionary(
                    keyAndValue => keyAndValue.Key,
                    keyAndValue => keyAndValue.Value / 4);
            }
        }
    }
}
