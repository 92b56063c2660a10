/*
 * Decodes what the DAW sends on one HUI port and hands the results to the base class action
 * handler, while outgoing messages go to the sequence builder. Controller messages go to the
 * controller processor and aftertouch to the meters handler, both built with this handler. The
 * ping note goes to the owner's connection manager. SysEx is checked for the HUI header and split
 * by its id into channel names, large-display zone labels and timecode. The timecode processor
 * keeps the digits and display format between messages, and only the master port feeds it.
 */
using System.Diagnostics;
using System.Text;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// The HUI protocol on one port. From the DAW: LEDs, faders and V-Pot rings as controllers,
    /// meters as aftertouch, the ping as note 0, displays and timecode as SysEx. To the DAW: the
    /// messages HuiMidiSequenceBuilder builds.
    /// </summary>
    public class HuiProtocolHandler : DawProtocolHandler
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(HuiProtocolHandler));

        private const byte SmallDisplaySysExId = 0x10;
        private const byte TimecodeSysExId = 0x11;
        private const byte LargeDisplaySysExId = 0x12;
        /// <summary>
        /// The message id sits at data[5], after the four header bytes and the byte that follows
        /// them; the message's own bytes start at index 6.
        /// </summary>
        private const int SysExIdIndex = 5;
        private const int SmallDisplayLength = 4;
        private const int LargeDisplayZoneLength = 10;

        private readonly IDawControlInterface m_owner;
        private readonly HuiControllerMessageProcessor m_controllerMessageProcessor;
        private readonly HuiMetersHandler m_metersHandler;
        private readonly HuiMidiSequenceBuilder m_midiSequenceBuilder = new HuiMidiSequenceBuilder();

        public HuiProtocolHandler(IDawControlInterface owner, bool isMaster) : base(isMaster)
        {
            m_owner = owner;
            m_controllerMessageProcessor = new HuiControllerMessageProcessor(this);
            m_metersHandler = new HuiMetersHandler(this);
            // Only the master port shows the timecode.
            ShouldProcessTimecodeMessages = isMaster;
        }

        public bool ShouldProcessTimecodeMessages { get; }

        public HuiTimecodeMessageProcessor TimecodeProcessor { get; } = new HuiTimecodeMessageProcessor();

        public override OutgoingMessagePortBehaviour GetOutgoingMessagePortBehaviour(DawControlMessage msg)
        {
            return HuiDawMessagePortBehaviour.GetOutgoingMessagePortBehaviour(msg);
        }

        public override IncomingMessagePortBehaviour GetIncomingMessagePortBehaviour(DawControlMessage msg)
        {
            return HuiDawMessagePortBehaviour.GetIncomingMessagePortBehaviour(msg);
        }

        protected override MidiSequence BuildMidiSequence(int portChan, DawControlMessage msg, DawControlValue value, out bool? tallyExpected)
        {
            return m_midiSequenceBuilder.BuildSendMessageMidiSequence(portChan, msg, value, out tallyExpected);
        }

        public override void ReceiveNoteOn(int channel, int note, int velocity)
        {
            // Every other note is dropped. The reply is sent only if the owner's connection
            // manager is a HuiConnectionManager, and that manager also checks whether handshaking
            // is on.
            if (note == 0 && velocity == 0)
            {
                (m_owner.DawControlProtocolConnectionManager as HuiConnectionManager)?.PingReceived();
            }
        }

        public override void ReceiveController(int channel, int controller, int value)
        {
            m_controllerMessageProcessor.ProcessControllerMessage(controller, value);
        }

        public override void ReceiveAfterTouch(int channel, int note, int pressure)
        {
            m_metersHandler.HandleMeteringMessageFromAfterTouch(note, pressure);
        }

        /// <summary>
        /// data is 00 00 66 05 00, the message id, then its bytes: a channel and 4 characters for
        /// the small displays, zone and 10 characters (repeated) for the large display, digits for
        /// the timecode.
        /// </summary>
        public override void ReceiveDawSystemExclusive(byte[] data)
        {
            // Fewer than 7 bytes leaves no id or no payload byte. Only the first four header bytes
            // are compared.
            if (data.Length <= SysExIdIndex + 1 || data[0] != 0x00 || data[1] != 0x00 || data[2] != 0x66 || data[3] != 0x05)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Ignoring SysEx that isn't HUI's");
                return;
            }

            var payloadIndex = SysExIdIndex + 1;
            switch (data[SysExIdIndex])
            {
                case SmallDisplaySysExId:
                    // The channel byte is at 6 and the characters at 7 to 10, so 11 bytes are
                    // needed. A channel at or past NumPortChannels is dropped.
                    if (data[payloadIndex] < NumPortChannels && data.Length >= payloadIndex + 1 + SmallDisplayLength)
                    {
                        InvokeActionHandler(DawControlMessage.ChName, data[payloadIndex], new StringDawControlValue(GetText(data, payloadIndex + 1, SmallDisplayLength)));
                    }
                    break;
                case LargeDisplaySysExId:
                    // Each zone is a zone byte and 10 characters, 11 bytes in all, so zones start
                    // at 6, 17, 28 and so on. A trailing zone shorter than 11 bytes ends the loop.
                    for (var zoneIndex = payloadIndex; zoneIndex + LargeDisplayZoneLength < data.Length; zoneIndex += LargeDisplayZoneLength + 1)
                    {
                        var zone = data[zoneIndex];
                        // Zones 0 to 7 map to the eight messages counted from CsLabel1, so zone 3
                        // becomes CsLabel1 + 3. Higher zones are skipped.
                        if (zone < 8)
                        {
                            InvokeActionHandler(DawControlMessage.CsLabel1 + zone, 0, new StringDawControlValue(GetText(data, zoneIndex + 1, LargeDisplayZoneLength)));
                        }
                    }
                    break;
                case TimecodeSysExId:
                    // Both strings are read back after the digits are stored: Timecode trimmed,
                    // and TimecodeRaw with its blanks.
                    if (ShouldProcessTimecodeMessages)
                    {
                        TimecodeProcessor.ProcessTimecodeSysEx(data);
                        InvokeActionHandler(DawControlMessage.Timecode, 0, new StringDawControlValue(TimecodeProcessor.GetCurrentTimecodeString()));
                        InvokeActionHandler(DawControlMessage.TimecodeRaw, 0, new StringDawControlValue(TimecodeProcessor.GetCurrentTimecodeString(true)));
                    }
                    break;
                default:
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Ignoring HUI SysEx 0x{0:X}", data[SysExIdIndex]);
                    break;
            }
        }

        /// <summary>
        /// Display characters outside printable ASCII show as blanks.
        /// </summary>
        private static string GetText(byte[] data, int index, int length)
        {
            // For the bytes 41 42 07 43, the copy becomes A, B, blank, C, so the display text is
            // "AB C". The source array is left unchanged.
            var text = new byte[length];
            System.Array.Copy(data, index, text, 0, length);
            AsciiStringUtils.ReplaceNonChars(text, (byte)' ', out _);
            return Encoding.ASCII.GetString(text);
        }
    }
}
