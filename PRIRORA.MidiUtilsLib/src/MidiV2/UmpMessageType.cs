/*
 * Lists the sixteen values of the four-bit Universal MIDI Packet message type field, 0x0 through
 * 0xF. Each value carries a Description attribute with readable text. Six values name defined
 * message kinds; 0x6 to 0xF are reserved.
 */
using System.ComponentModel;

namespace PRIRORA.MidiUtilsLib.MidiV2
{
    public enum UmpMessageType
    {
        /// <summary>
        /// Description text can be read through System.ComponentModel attributes, while the numeric
        /// value is the field value itself.
        /// </summary>
        [Description("Utility Message")]
        UtilityMessage = 0x0,

        [Description("System Real Time and System Common Message (except System Exclusive)")]
        SystemRealTimeAndSystemCommonMessage = 0x1,

        [Description("MIDI 1.0 Channel Voice Message")]
        MidiV1ChannelVoiceMessage = 0x2,

        [Description("Data Message (including System Exclusive)")]
        DataMessageIncludingSystemExclusive = 0x3,

        [Description("MIDI 2.0 Channel Voice Message")]
        MidiV2ChannelVoiceMessage = 0x4,

        [Description("Data Message")]
        DataMessage = 0x5,

        /// <summary>
        /// The reserved names count from 1 while their values start at 0x6, so ReservedN equals N +
        /// 5; Reserved10 is 0xF.
        /// </summary>
        [Description("[0x6] Reserved for future definition by MMA/AMEI Message")]
        Reserved1 = 0x6,

        [Description("[0x7] Reserved for future definition by MMA/AMEI Message")]
        Reserved2 = 0x7,

        [Description("[0x8] Reserved for future definition by MMA/AMEI Message")]
        Reserved3 = 0x8,

        [Description("[0x9] Reserved for future definition by MMA/AMEI Message")]
        Reserved4 = 0x9,

        [Description("[0xA] Reserved for future definition by MMA/AMEI Message")]
        Reserved5 = 0xA,

        [Description("[0xB] Reserved for future definition by MMA/AMEI Message")]
        Reserved6 = 0xB,

        [Description("[0xC] Reserved for future definition by MMA/AMEI Message")]
        Reserved7 = 0xC,

        [Description("[0xD] Reserved for future definition by MMA/AMEI Message")]
        Reserved8 = 0xD,

        [Description("[0xE] Reserved for future definition by MMA/AMEI Message")]
        Reserved9 = 0xE,

        [Description("[0xF] Reserved for future definition by MMA/AMEI Message")]
        Reserved10 = 0xF
    }
}
