/*
 * Reassembles MIDI timecode from either one full-frame message or a stream of eight quarter-frame
 * messages, raising TimecodeMessageReceived with the resulting Timecode and CFrameRate. In each
 * quarter-frame byte, the upper nibble selects a piece and the lower nibble is data, which
 * AddQuarterFrameMessage writes into the frame, second, minute or hour field while recording which
 * pieces arrived. A set is emitted only when its first or last piece closes a sequence with all
 * eight present. Between sets, the inferred playback direction is used to raise a one-frame nudge
 * of the last event midway through a sequence. Full-frame messages and ClearQuarterFrameData reset
 * all this state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.MidiUtilsLib.MidiTimecode
{
#region TimecodeFrameBuilder

    /// <summary>
    /// Receives the quarter frame messages over MIDI and rebuilds them into full timecode messages (which
    /// encapsulates the frame rate and hour, minute, second and frame).
    /// </summary>
    internal class TimecodeFrameBuilder
    {
        /// <summary>
        /// The array is expected to hold only the piece-and-data byte, without the status byte.
        /// </summary>
        private const int QuarterFrameMessageLength = 1;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(TimecodeFrameBuilder));

        /// <summary>
        /// Counts the QuarterFrameMessages members (eight), so both the completeness check and the
        /// nudge midpoint follow the enum.
        /// </summary>
        private static readonly int s_quarterFrameMessagesPerFullMessage = Enum.GetValues(
            typeof(QuarterFrameMessages)).Length;

        /// <summary>
        /// Static, so length errors and dropped-frame warnings from every builder instance draw on
        /// the same throttle.
        /// </summary>
        private static readonly HotThrottler s_traceThrottler = new HotThrottler(
            0.1,
            1000,
            0.5);
        
        private readonly object m_lock = new object();

        /// <summary>
        /// Keyed by the two rate bits (bits 1 and 2) left by ProcessFrameRateData's 0x06 mask.
        /// Quarter-frame piece 7 data and a shifted full-frame hour byte therefore look up the same
        /// four entries.
        /// </summary>
        private static readonly Dictionary<byte, CFrameRate> s_frameRatesByMessageValue =
            new Dictionary<byte, CFrameRate>
        {
            { 0x00, new CFrameRate(24, false) },
            { 0x02, new CFrameRate(25, false) },
            { 0x04, new CFrameRate(30, true) },
            { 0x06, new CFrameRate(30, false) },
        };

        /// <summary>
        /// These fields are built up nibble by nibble from quarter frames and hold partial values
        /// until all eight pieces have arrived.
        /// </summary>
        private byte m_frame;
        private byte m_second;
        private byte m_minute;
        private byte m_hour;

        private CFrameRate m_frameRate;

        /// <summary>
        /// Holds the pieces received in the current sequence; a repeated piece counts once, so it
        /// cannot make up for a missing one.
        /// </summary>
        private readonly HashSet<QuarterFrameMessages> m_receivedMessages;

        /// <summary>
        /// Tick count of the last emitted complete set, and zero after a full reset.
        /// </summary>
        private long m_lastCompleteQuarterMs;
        /// <summary>
        /// Compared with the next piece to infer direction, and not cleared by either reset.
        /// </summary>
        private QuarterFrameMessages m_lastReceivedMessage;
        
        private enum TimecodeDirection
        {
            Forward,
            Backward,
        }
        
        /// <summary>
        /// Null when no complete set arrived within the last 100 ms; no nudging happens then.
        /// </summary>
        private TimecodeDirection? m_currentDirection;

        /// <summary>
        /// The last raised event, whether real or nudged, which NudgeTimecodePosition clones and
        /// steps by one frame.
        /// </summary>
        private TimecodeAndFrameRateEventArgs m_lastSentEventArgs;

        public TimecodeFrameBuilder()
        {
            m_receivedMessages = new HashSet<QuarterFrameMessages>();
        }

        public event EventHandler<TimecodeAndFrameRateEventArgs> TimecodeMessageReceived;

        /// <remarks>
        /// The reason for passing all individual bytes aside from the manufacturer's ID is to decouple this
        /// method from raw bytes. Full frame timecode messages can come in different forms depending on the
        /// protocol and passing around explicit bytes would require reparsing at the recipient.
        /// </remarks>
        public void ProcessFullFrameMessage(
            byte hourAndFrameRate,
            byte minute,
            byte second,
            byte frame)
        {
            // A full frame discards any pending quarter-frame state, the direction and the last
            // event, so nudging stops until quarter frames build them up again.
            ResetAllFields();
            
            // Example: 0x61 gives hour 0x61 & 0x1F = 1, and 0x61 >> 4 = 0x06 selects
            // CFrameRate(30, false).
            byte hour = (byte)(hourAndFrameRate & 0x1F); // Mask out the hour value
            CFrameRate frameRate = ProcessFrameRateData((byte)(hourAndFrameRate >> 4));

            BuildTimecodeAndSend(frameRate, hour, minute, second, frame);
        }

        /// <remarks>
        /// The reason for passing a raw byte array rather than a class like QuarterFrameMessage is to
        /// decouple this method from its format and the consequences of its parsing. If raw bytes are
        /// passed, it will still work if parsing fails or the number of bytes is incorrect.
        /// </remarks>
        public void AddQuarterFrameMessage(byte[] message)
        {
            // Length errors go through the shared throttler, so a burst of malformed arrays logs
            // only some of them.
            if (message.Length != QuarterFrameMessageLength)
            {
                if (s_traceThrottler.ShouldThrottle() == false)
                {
                    s_trace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "Quarter frame message has an incorrect number of bytes.");
                }

                if (message.Length == 0)
                {
                    return;
                }
            }
            
            // message[0] is read even when the length check above has traced an error, unless the array is empty.
            byte codeAndData = message[0];
            // For byte 0x35, code is 3 (SecondMsb) and data is 5.
            byte code = GetCodeFromByte(codeAndData);
            byte data = GetDataFromByte(codeAndData);

            // Even codes replace a field's low nibble and odd codes its high nibble, leaving the
            // other nibble as it was. Codes 8 to 15 are traced and are not recorded as received.
            switch (code)
            {
                case 0x00:
                    m_frame = (byte)((m_frame & 0xF0) | (data & 0x0F)); // Mask and replace the low nibble with data
                    AddReceivedMessage(QuarterFrameMessages.FrameNumberLsb);
                    break;
                case 0x01:
                    // ToMostSignificantNibble shifts the 4-bit data up, so data 0x2 becomes 0x20,
                    // which then replaces the field's high nibble.
                    byte frameLsb = ToMostSignificantNibble(data);
                    m_frame = (byte)((m_frame & 0x0F) | (frameLsb & 0xF0));
                    AddReceivedMessage(QuarterFrameMessages.FrameNumberMsb);
                    break;
                case 0x02:
                    m_second = (byte)((m_second & 0xF0) | (data & 0x0F));
                    AddReceivedMessage(QuarterFrameMessages.SecondLsb);
                    break;
                case 0x03:
                    byte timecode1Lsb = ToMostSignificantNibble(data);
                    m_second = (byte)((m_second & 0x0F) | (timecode1Lsb & 0xF0));
                    AddReceivedMessage(QuarterFrameMessages.SecondMsb);
                    break;
                case 0x04:
                    m_minute = (byte)((m_minute & 0xF0) | (data & 0x0F));
                    AddReceivedMessage(QuarterFrameMessages.MinuteLsb);
                    break;
                case 0x05:
                    byte minuteLsb = ToMostSignificantNibble(data);
                    m_minute = (byte)((m_minute & 0x0F) | (minuteLsb & 0xF0));
                    AddReceivedMessage(QuarterFrameMessages.MinuteMsb);
                    break;
                case 0x06:
                    m_hour = (byte)((m_hour & 0xF0) | (data & 0x0F));
                    AddReceivedMessage(QuarterFrameMessages.HourLsb);
                    break;
                case 0x07:
                    // Piece 7 carries one hour bit (bit 0, which becomes hour bit 4) plus the rate
                    // bits in bits 1 and 2. Data 0x7 sets m_hour's 0x10 bit and selects rate key
                    // 0x06.
                    byte hourMsb = (byte)(data & 0x01);
                    m_hour = (byte)((m_hour & 0x0F) | ((hourMsb) << 4));
                    // Only piece 7 sets m_frameRate, and a reset nulls it, so a complete set
                    // always carries a rate from its own sequence.
                    m_frameRate = ProcessFrameRateData(data);
                    AddReceivedMessage(QuarterFrameMessages.RateAndHourMsb);
                    break;
                default:
                    s_trace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "Invalid quarter frame message");
                    break;
            }
        }

        public void ClearQuarterFrameData()
        {
            ResetAllFields();
        }
        
        private static CFrameRate ProcessFrameRateData(byte data)
        {
            const byte FrameRateMask = 0x06; // Mask out the unnecessary digits of the frame rate
            
            // Keeping only bits 1 and 2 means bit 0 (the hour bit in piece 7) and higher bits do
            // not affect the lookup.
            byte maskedData = (byte)(data & FrameRateMask);

            if (s_frameRatesByMessageValue.TryGetValue(maskedData, out CFrameRate output) == false)
            {
                s_trace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Invalid frame rate data received.");

                return CFrameRate.DefaultFrameRate;
            }

            return output;
        }

        private void BuildTimecodeAndSend(CFrameRate frameRate, byte hour, byte minute, byte second, byte frame)
        {
            Timecode timecode = new Timecode(
                frameRate,
                hour,
                minute,
                second,
                frame);

            OnTimecodeMessageReceived(frameRate, timecode);
        }

        private void OnTimecodeMessageReceived(CFrameRate frameRate, Timecode timecode)
        {
            PriroraAssert.Assert(timecode != null);
            PriroraAssert.Assert(frameRate != null);

            TimecodeAndFrameRateEventArgs eventArgs = new TimecodeAndFrameRateEventArgs(frameRate, timecode, false);
            
            // Handlers run synchronously on the calling thread, before the event is stored as the
            // last one sent.
            TimecodeMessageReceived?.Invoke(this, eventArgs);
            m_lastSentEventArgs = eventArgs;
        }

        private static byte ToMostSignificantNibble(byte data)
        {
            return (byte)(data << 4);
        }

        private static byte GetCodeFromByte(byte codeAndData)
        {
            return (byte)(codeAndData >> 4); // Shift the bits right to get the id
        }

        private static byte GetDataFromByte(byte codeAndData)
        {
            return (byte)(codeAndData & 0x0F); // Remove the id bits
        }

        /// <summary>
        /// Direction compares the new piece with the previous one, so UpdateCurrentDirection must
        /// run before m_lastReceivedMessage is overwritten.
        /// </summary>
        private void AddReceivedMessage(QuarterFrameMessages message)
        {
            lock (m_lock)
            {
                m_receivedMessages.Add(message);
            }
            
            UpdateCurrentDirection(message);
            DoNudgeIfRequired(message);
            
            m_lastReceivedMessage = message;

            if (MessageIsFirstOrLast(message) == false)
            {
                return;
            }

            // Don't be too strict for the first message
            if (m_receivedMessages.Count == 1)
            {
                return;
            }
            
            // Example: pieces 0 to 7 in order. Piece 0 opens the set (count 1, kept), and piece 7
            // finds count 8 and emits. Had piece 4 been lost, piece 7 would find 7 and the set
            // would be dropped with a warning.
            if (m_receivedMessages.Count == s_quarterFrameMessagesPerFullMessage)
            {
                // Recorded before sending, so the 100 ms direction window starts at this complete
                // set.
                m_lastCompleteQuarterMs = Environment.TickCount;
                
                BuildTimecodeAndSend(m_frameRate, m_hour, m_minute, m_second, m_frame);
            }
            else if (s_traceThrottler.ShouldThrottle() == false)
            {
                s_trace.TraceEvent(
                    TraceEventType.Warning,
                    0,
                    "Dropping timecode frame as some quarter frame messages were not received.");
            }
            
            // Runs after every closing piece except a lone first one, so the next sequence starts
            // from zeroed fields; m_lastSentEventArgs survives, so nudging can continue.
            ResetQuarterFrameData();
        }

        private void UpdateCurrentDirection(QuarterFrameMessages latestMessage)
        {
            // Example: a complete set at 5000 ms and a piece at 5150 ms gives 150 > 100, so
            // direction becomes unknown and no nudge follows.
            if (Environment.TickCount - m_lastCompleteQuarterMs > 100)
            {
                m_currentDirection = null;
                return;
            }

            // Use the relationship between the last and most recent quarter frame message to determine what
            // the current direction is

            if (latestMessage == QuarterFrameMessages.FrameNumberLsb)
            {
                // Piece 0 wraps around: after piece 7 it means forward, and after any other piece
                // it means backward.
                m_currentDirection = m_lastReceivedMessage == QuarterFrameMessages.RateAndHourMsb ?
                    TimecodeDirection.Forward : TimecodeDirection.Backward;
                return;
            }

            // Otherwise enum order decides; SecondLsb (2) after FrameNumberMsb (1) is forward.
            m_currentDirection = latestMessage > m_lastReceivedMessage ?
                TimecodeDirection.Forward : TimecodeDirection.Backward;
        }

        private void DoNudgeIfRequired(QuarterFrameMessages latestMessage)
        {
            if (m_currentDirection == null)
            {
                return;
            }

            switch (m_currentDirection.Value)
            {
                case TimecodeDirection.Forward:
                    // With eight pieces, forward playback nudges on piece 3 (SecondMsb) and
                    // backward playback on piece 4 (MinuteLsb), the middle of a sequence in each
                    // direction.
                    if ((int)latestMessage == s_quarterFrameMessagesPerFullMessage / 2 - 1)
                    {
                        NudgeTimecodePosition();
                    }
                    break;
                case TimecodeDirection.Backward:
                    if ((int)latestMessage == s_quarterFrameMessagesPerFullMessage / 2)
                    {
                        NudgeTimecodePosition();
                    }
                    break;
            }
        }

        private void NudgeTimecodePosition()
        {
            // No nudge happens until an event has been raised since the last full reset.
            if (m_lastSentEventArgs == null)
            {
                return;
            }
            
            Timecode nudgedTimecode = (Timecode)m_lastSentEventArgs.Timecode.Clone();

            if (m_currentDirection == TimecodeDirection.Forward)
            {
                nudgedTimecode.ForwardOneFrame();
            }
            else
            {
                nudgedTimecode.BackOneFrame();
            }
            
            // Reuses the last event's frame rate rather than m_frameRate, which is null
            // mid-sequence until piece 7 arrives.
            OnTimecodeMessageReceived(m_lastSentEventArgs.FrameRate, nudgedTimecode);
        }

        private bool MessageIsFirstOrLast(QuarterFrameMessages message)
        {
            return message == QuarterFrameMessages.FrameNumberLsb ||
                   message == QuarterFrameMessages.RateAndHourMsb;
        }

        /// <summary>
        /// Used by full-frame processing and ClearQuarterFrameData; beyond ResetQuarterFrameData,
        /// it also clears timing, direction and the last event.
        /// </summary>
        private void ResetAllFields()
        {
            ResetQuarterFrameData();
            
            m_lastCompleteQuarterMs = 0;
            m_currentDirection = null;
            m_lastSentEventArgs = null;
        }

        private void ResetQuarterFrameData()
        {
            m_hour = m_frame = m_second = m_minute = 0x00;
            m_frameRate = null;
            m_receivedMessages.Clear();
        }
    }

#endregion TimecodeFrameBuilder

#region QuarterFrameMessages

    /// <summary>
    /// The numeric order 0 to 7 matches the piece codes handled in AddQuarterFrameMessage, and the
    /// direction and nudge logic relies on that order.
    /// </summary>
    internal enum QuarterFrameMessages
    {
        FrameNumberLsb,
        FrameNumberMsb,
        SecondLsb,
        SecondMsb,
        MinuteLsb,
        MinuteMsb,
        HourLsb,
        RateAndHourMsb, // Note: Upper bit is MSB for Hour
    }

#endregion QuarterFrameMessages

}
