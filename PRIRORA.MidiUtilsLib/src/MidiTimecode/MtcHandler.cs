/*
 * Turns incoming MIDI messages into timecode events raised through FrameReceived. Quarter-frame
 * messages and SysEx full-timecode messages go to a TimecodeFrameBuilder, whose assembled frames
 * are forwarded, while MMC locate messages are decoded directly and raised at once as positional
 * locates. The field m_lastLocateReceivedTickCount links the two paths. A locate stamps it,
 * quarter frames arriving within 80 ms of that stamp are dropped, and the first quarter frame
 * accepted afterwards clears it. Note, controller, pressure, pitch-wheel and the other SysEx
 * callbacks do nothing.
 */
namespace PRIRORA.MidiUtilsLib.MidiTimecode
{
    using System;
    using System.Diagnostics;
    using PRIRORA.NetworkTypes.TimecodeLib;
    using PRIRORA.Severity;
    using UtilsLib;

    /// <summary>
    /// Entry-point into managing MIDI timecode.
    /// </summary>
    public class MtcHandler : IMidiInterface
    {
        /// <summary>
        /// Length of the window, in milliseconds of Environment.TickCount, during which quarter
        /// frames are discarded after a locate.
        /// </summary>
        private const int MsToIgnoreQuarterFramesAfterLocate = 80;            // From MTC spec. clause 5.1.2.

        private static readonly SeverityTraceSource s_trace
            = new SeverityTraceSource("MtcHandler");

        /// <summary>
        /// Static, so all MtcHandler instances share it when limiting the error traces for
        /// malformed real-time SysEx messages.
        /// </summary>
        private static readonly HotThrottler s_traceThrottler = new HotThrottler(heatUpAmount: 0.05, coolDownDelayMs: 1000, coolDownRate: 0.5);

        private readonly TimecodeFrameBuilder m_frameBuilder;
        /// <summary>
        /// Null means no locate is pending. It holds the tick count of the latest locate until a
        /// quarter frame is accepted.
        /// </summary>
        private int? m_lastLocateReceivedTickCount;
        /// <summary>
        /// Limits the "ignoring quarter frame" trace and is reset on each locate, so every new
        /// locate starts from a fresh state.
        /// </summary>
        private readonly HotThrottler m_ignoreQuarterFrameTraceThrottler;

        public event EventHandler<TimecodeAndFrameRateEventArgs> FrameReceived;

        public MidiHandler MidiHandler { get; set; }

        public MtcHandler()
        {
            m_frameBuilder = new TimecodeFrameBuilder();
            // This subscription is the only route by which frames built from quarter-frame and
            // full-frame data reach FrameReceived.
            m_frameBuilder.TimecodeMessageReceived += FrameBuilderTimecodeMessageReceivedHandler;

            m_ignoreQuarterFrameTraceThrottler = new HotThrottler(heatUpAmount: 0.1, coolDownDelayMs: 1100, coolDownRate: 0.2);
        }

        #region MIDI events

        public void ReceiveNoteOn(int channel, int note, int velocity) { }

        public void ReceiveNoteOff(int channel, int note, int velocity) { }

        public void ReceiveAfterTouch(int channel, int note, int pressure) { }

        public void ReceiveController(int channel, int controller, int value) { }

        public void ReceiveChannelPressure(int channel, int value) { }

        public void ReceivePitchWheel(int channel, int controller, int value) { }

        /// <summary>
        /// The "received" trace is written for every quarter frame, including ones that are then
        /// ignored. Only frames outside the post-locate window reach the frame builder.
        /// </summary>
        public void ReceiveQuarterFrame(byte[] data)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Received QuarterFrame message.");
            if (ShouldIgnoreQuarterFrame())
            {
                if (!m_ignoreQuarterFrameTraceThrottler.ShouldThrottle())
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Ignoring quarter frame message after having recently received a locate message.");
                }

                return;
            }

            // Clearing the stamp here means later quarter frames skip the time check entirely
            // until the next locate arrives.
            m_lastLocateReceivedTickCount = null;
            m_frameBuilder.AddQuarterFrameMessage(data);
        }

        public void ReceiveRetransmit(byte[] data) { }

        public void ReceiveRealtimeSystemExclusive(byte[] data)
        {
            const int DataIndexOfDeviceId = 1;
            const byte AllCallDeviceId = 0x7F;

            // Only messages whose byte 1 is the all-call device ID 0x7F are examined. Anything
            // else, including an array of length 0 or 1, is ignored without a trace.
            if (data.Length > DataIndexOfDeviceId && data[DataIndexOfDeviceId] == AllCallDeviceId)
            {
                const int DataIndexOfSubId1 = 2;
                const int DataIndexOfSubId2 = 3;
                const byte MidiTimecodeSubId1 = 0x01;
                const byte FullTimecodeSubId2 = 0x01;
                const byte MmcLocateCommand = 0x44;

                // Bytes 2 and 3 (the two sub-IDs) are read below, so at least four bytes are
                // required.
                if (data.Length < 4)
                {
                    if (!s_traceThrottler.ShouldThrottle())
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Real time system exclusive message has too few bits.");
                    }

                    return;
                }

                // Sub-ID1 0x01 is handled only together with sub-ID2 0x01 (full timecode), and
                // other sub-ID2 values under 0x01 fall through silently. Any other sub-ID1 whose
                // byte 3 is 0x44 is treated as an MMC locate.
                if (data[DataIndexOfSubId1] == MidiTimecodeSubId1)
                {
                    if (data[DataIndexOfSubId2] == FullTimecodeSubId2)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, "Received full timecode message.");

                        const int ExpectedDataLength = 8;
                        if (data.Length != ExpectedDataLength)
                        {
                            if (!s_traceThrottler.ShouldThrottle())
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0, $"Full frame message length should be {ExpectedDataLength} but is {data.Length}");
                            }

                            return;
                        }

                        // Only the exact 8-byte form gets here, and bytes 4 to 7 go to the
                        // builder, which raises its own event.
                        m_frameBuilder.ProcessFullFrameMessage(data[4], data[5], data[6], data[7]);
                        return;
                    }
                }
                else if (data[DataIndexOfSubId2] == MmcLocateCommand)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Received MMC Locate message.");

                    // We don't want follower apps that filter missed quarter frame messages to get
                    // confused when more quarter-frame messages are received. In these cases we won't
                    // receive the expected sequence of quarter frame messages which will cause the filter
                    // logic (in followers) to kick in. To avoid this, we clear the quarter frame data here.
                    m_frameBuilder.ClearQuarterFrameData();

                    const int lengthOfLocateMessage = 11;
                    const int DataIndexOfLocateFrame = 9;
                    // A wrong length is only logged. Decoding still goes ahead if byte 9 exists:
                    // length 10 is decoded, length 9 returns, and the quarter-frame data has
                    // already been cleared either way.
                    if (data.Length != lengthOfLocateMessage)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, $"Locate message length should be {lengthOfLocateMessage} but is {data.Length}");

                        if (data.Length <= DataIndexOfLocateFrame)
                        {
                            return;
                        }
                    }

                    // Bytes 6 to 9 carry the hour-and-rate, minute, second and frame values.
                    TimecodeAndFrameRateEventArgs e = MidiMachineControlMessageProcessor.GenerateEventArgsFromLocateMessageData(data[6], data[7], data[8], data[9]);
                    // The stamp is set before the event is raised, so quarter frames that arrive
                    // while subscribers run are already inside the ignore window.
                    m_lastLocateReceivedTickCount = Environment.TickCount;
                    m_ignoreQuarterFrameTraceThrottler.ResetState();
                    OnFrameReceived(e);
                }
            }
        }

        public void ReceivePriroraSystemExclusive(byte[] data) { }

        public void ReceiveDawSystemExclusive(byte[] data) { }

        #endregion

        private bool ShouldIgnoreQuarterFrame()
        {
            if (m_lastLocateReceivedTickCount == null)
            {
                return false;
            }

            // For example, a locate at tick 1000 with a quarter frame at 1050 gives 50, so the
            // frame is ignored, while one at 1100 gives 100 and is accepted.
            var millisecondsSinceLocate = Environment.TickCount - m_lastLocateReceivedTickCount.Value;
            if (millisecondsSinceLocate < 0)
            {
                // Tick count will eventually overflow, which results in the computed interval above
                // becoming negative. To be safe we don't ignore quarter-frame messages in that case.
                millisecondsSinceLocate = int.MaxValue;
            }

            // The comparison is strict, so a frame arriving exactly 80 ms after the locate is
            // accepted.
            return millisecondsSinceLocate < MsToIgnoreQuarterFramesAfterLocate;
        }

        private void FrameBuilderTimecodeMessageReceivedHandler(object sender, TimecodeAndFrameRateEventArgs timecodeInputEventArgs)
        {
            OnFrameReceived(timecodeInputEventArgs);
        }

        /// <summary>
        /// Both builder frames and locate frames pass through here. With no subscribers the event
        /// is skipped and only the trace is written.
        /// </summary>
        private void OnFrameReceived(TimecodeAndFrameRateEventArgs timecode)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Sending TimecodeAndFrameRateEventArgs (IsPositionalLocate: {0})", timecode.IsPositionalLocate);
            FrameReceived?.Invoke(this, timecode);
        }
    }
}
