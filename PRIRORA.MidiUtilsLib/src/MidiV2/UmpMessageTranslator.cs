/*
 * Converts one Universal MIDI Packet, starting at a given index of a 32-bit word array, into a
 * MIDI 1.0 MidiPacket and returns how many words it consumed, so a caller can advance its index by
 * the result. System and MIDI 1.0 channel-voice packets take one word, whose bytes 1 to 3 are cut
 * to the real MIDI message length. SysEx spans a run of two-word packets read through
 * UmpSysExDataBytesReader until an end status, then re-framed with SysEx start and end status
 * bytes. Unsupported types, incomplete SysEx and empty SysEx give a null packet but still return a
 * word count.
 */
namespace PRIRORA.MidiUtilsLib.MidiV2
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.MidiUtilsLib.MidiTimecode;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.Collections;

    /// <summary>
    /// Translates Universal MIDI Packets (UMPs) into Midi messages.
    /// </summary>
    public class UmpMessageTranslator
    {
        /// <summary>
        /// One reader per translator instance. Each call to it gets the array and index as
        /// arguments.
        /// </summary>
        private readonly UmpSysExDataBytesReader m_umpSysExDataBytesReader = new UmpSysExDataBytesReader();
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("UmpMessageTranslator", SourceLevels.Information);

        /// <summary>
        /// Returns the number of 32-bit words consumed from data. midiPacket is null whenever
        /// nothing usable was decoded.
        /// </summary>
        public int BuildNextMidiPacket(int[] data, int startIndex, ulong midiTimeStamp, out MidiPacket midiPacket)
        {
            var wordBytes = BitConverter.GetBytes(data[startIndex]);

            // Just in case we're running on Windows...
            if (MidiUtils.IsUmpLittleEndian)
            {
                // Reversal happens only when MidiUtils.IsUmpLittleEndian is set. The code then
                // treats wordBytes[0] as the byte holding the message type, followed by status and
                // data in bytes 1 to 3.
                Array.Reverse(wordBytes);
            }

            // The type is the top nibble of byte 0; for example, 0x20 gives type value 2.
            var messageType = (UmpMessageType)((wordBytes[0] & 0xF0) >> 4);
            // Byte lengths from the table divided by 4, so system and channel-voice types give 1
            // and SysEx gives 2. An unknown type value would throw here, as a missing dictionary
            // key.
            var messageTypeWordCount = UmpMessageTypeEx.UmpWordLengthByMessageType[messageType];

            if (!UmpMessageTypeEx.SupportedUmpMidiV1MessageTypes.Contains(messageType))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Expected UMP message type that encapsulates a MIDI 1.0 message, received "
                                                  + $"{messageType} instead, skipping message.");

                midiPacket = null;
                // A size is returned even for a skipped type, so the caller can step past it.
                return messageTypeWordCount;
            }

            // Asserts that the whole packet lies inside data before any further words are read.
            PriroraAssert.Assert(startIndex + messageTypeWordCount - 1 < data.Length);

            if (messageType == UmpMessageType.SystemRealTimeAndSystemCommonMessage)
            {
                // Bytes 1 to 3 are passed through as the MIDI status and data bytes. Messages
                // shorter than three bytes pass only the bytes they use.
                var midiStatusAndDataBytes = wordBytes.Skip(1).Take(GetSystemMessageLength(wordBytes[1])).ToArray();
                midiPacket = new MidiPacket(midiTimeStamp, midiStatusAndDataBytes);

                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Received UMP '{messageType.ToDescription()}' with bytes 0x{wordBytes[1]:x2}, "
                                                        + $"0x{wordBytes[2]:x2}, 0x{wordBytes[3]:x2}");
                }
            }
            else if (messageType == UmpMessageType.MidiV1ChannelVoiceMessage)
            {
                // Status nibbles 0xC0 and 0xD0 take one data byte, so only two bytes are kept. For
                // example, bytes C5 07 00 become [C5, 07], while 90 3C 64 stay three bytes.
                var channelVoiceLength = (wordBytes[1] & 0xF0) == 0xC0 || (wordBytes[1] & 0xF0) == 0xD0 ? 2 : 3;
                var channelAndDataBytes = wordBytes.Skip(1).Take(channelVoiceLength).ToArray();
                midiPacket = new MidiPacket(midiTimeStamp, channelAndDataBytes);

                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Received UMP '{messageType.ToDescription()}' with bytes 0x{wordBytes[1]:x2}, "
                                                        + $"0x{wordBytes[2]:x2}, 0x{wordBytes[3]:x2}");
                }
            }
            else if (messageType == UmpMessageType.DataMessageIncludingSystemExclusive)
            {
                var sysExMessageWordIndex = startIndex;
                var dataBytes = new LinkedList<byte>();

                var isValid = false;
                var sysExStatus = UmpSysExStatus.Start;
                var totalSysExMessageByteLength = 0;
                // Each pass reads one two-word SysEx packet and appends its data bytes. The loop
                // stops on a Complete or End status, or when the array runs out.
                while (sysExStatus != UmpSysExStatus.Complete && sysExStatus != UmpSysExStatus.End)
                {
                    // For example, with data.Length 4 and start 0, indexes 0 and 2 are read, and
                    // index 4 is more than 4 minus 2, so the loop stops unless an end status came
                    // first.
                    if (sysExMessageWordIndex > data.Length - messageTypeWordCount)
                    {
                        isValid = true;
                        break;
                    }

                    sysExStatus = m_umpSysExDataBytesReader.ReadUmpSysExDataBytes(data, sysExMessageWordIndex, out var sysExDataBytes);

                    dataBytes.AddRange(sysExDataBytes);

                    sysExMessageWordIndex += messageTypeWordCount;
                    // Despite its name, this counts words consumed: 2 per SysEx packet.
                    totalSysExMessageByteLength += messageTypeWordCount;
                }

                // isValid is set only when the data ran out before a terminating status, and that
                // case is reported as an error.
                if (isValid)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Ran out of data reading sequence of sys. ex. UMP data messages. "
                                                      + $"sysExMessageWordIndex {sysExMessageWordIndex} > data.Length {data.Length} - "
                                                      + $"messageTypeWordCount {messageTypeWordCount}");
                    midiPacket = null;
                    // Guarantees the caller moves forward by at least one packet, even when no
                    // packet was read.
                    totalSysExMessageByteLength = Math.Max(totalSysExMessageByteLength, messageTypeWordCount);
                }
                else
                {
                    // The gathered data bytes are wrapped in the SysEx start and end status bytes,
                    // giving a MIDI 1.0 SysEx message.
                    dataBytes.AddFirst((byte) MidiStatusByte.SystemExclusive);
                    dataBytes.AddLast((byte) MidiStatusByte.EndOfSystemExclusivePackage);

                    // A count of 2 or less means only the two framing bytes are present, so no
                    // data was carried.
                    if (dataBytes.Count <= 2)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"Received UMP sys. ex. message with no data bytes with status {sysExStatus}.");
                        midiPacket = null;
                    }
                    else
                    {
                        if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Received UMP '{messageType.ToDescription()}', "
                                                                + $"with {totalSysExMessageByteLength:D} words, final status {sysExStatus}.");
                        }

                        var systemExclusiveDataBytes = dataBytes.ToArray();
                        midiPacket = new MidiPacket(midiTimeStamp, systemExclusiveDataBytes);
                    }
                }

                PriroraAssert.Assert(totalSysExMessageByteLength >= messageTypeWordCount);
                return totalSysExMessageByteLength;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Received an unexpected UMP MIDI Message type {messageType}.");
                midiPacket = null;
            }
            return messageTypeWordCount;
        }

        /// <summary>
        /// MIDI 1.0 system message lengths in bytes, status byte included. 0xF1 and 0xF3 carry one
        /// data byte and 0xF2 carries two. Every other status, including real-time bytes, is taken
        /// as a single byte.
        /// </summary>
        private static int GetSystemMessageLength(byte statusByte)
        {
            switch (statusByte)
            {
                case 0xF1:
                case 0xF3:
                    return 2;
                case 0xF2:
                    return 3;
                default:
                    return 1;
            }
        }
    }
}
