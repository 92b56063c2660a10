/*
 * Decodes what the DAW sends on one MCU port and encodes what goes back, using a note-code table
 * chosen by DAW type. The constructor builds one code lookup and shares it between the sequence
 * builder and the note-on processor, so both directions use the same notes; the note-on processor
 * also gets the timecode processor. Incoming timecode, whether from controller characters or
 * SysEx, updates that processor, whose event raises the timecode actions. Outgoing V-Pot turns
 * pass through one delayed sender per strip, which hands them back to SendVPotDelta; Dispose
 * releases those senders.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DawControl.MCU;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// The MCU protocol on one port. From the DAW: lamps as notes, faders as pitch wheel, V-Pot
    /// rings and timecode characters as controllers, timecode and the handshake as SysEx. To the
    /// DAW: what McuMidiSequenceBuilder builds, V-Pot turns no faster than the DAW takes them.
    /// </summary>
    public class McuProtocolHandler : DawProtocolHandler, IDisposable
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(McuProtocolHandler));

        /// <summary>
        /// Pitch-wheel channel of the master fader; the lower channels are the strips.
        /// </summary>
        private const int MasterFaderChannel = 8;
        /// <summary>
        /// Ring controllers start at 0x30, one per strip, so 0x33 is strip 3.
        /// </summary>
        private const int VPotRingControllerBase = 0x30;
        private const int TimecodeSysExId = 0x10;
        /// <summary>
        /// The interval each strip's sender keeps between V-Pot sends; deltas that arrive within it
        /// are summed.
        /// </summary>
        private const int MinVPotDeltaIntervalMs = 50;

        private readonly IDawControlInterface m_owner;
        private readonly DawFaderGainLaw m_dawFaderGainLaw;
        private readonly McuMidiSequenceBuilder m_midiSequenceBuilder;
        private readonly McuNoteOnMessageProcessor m_noteOnMessageProcessor;
        private readonly McuTimecodeMessageProcessor m_timecodeMessageProcessor;
        private readonly DeltaAccumulatorAndDelayedSender[] m_vPotSenders;

        public McuProtocolHandler(IDawControlInterface owner, bool isMaster, DawType dawType) : base(isMaster)
        {
            m_owner = owner;
            DawType = dawType;
            // The same gain law serves the builder for outgoing faders and ReceivePitchWheel for
            // converting fader positions to dB.
            m_dawFaderGainLaw = new DawFaderGainLaw(dawType);
            var midiCodeLookup = new McuNoteOnMidiCodeLookup(CreateMidiCodeDictionary(dawType));
            m_midiSequenceBuilder = new McuMidiSequenceBuilder(this, midiCodeLookup, dawType, m_dawFaderGainLaw);
            m_timecodeMessageProcessor = new McuTimecodeMessageProcessor(dawType);
            m_timecodeMessageProcessor.TimecodeMessageUpdated += OnTimecodeMessageUpdated;
            m_noteOnMessageProcessor = new McuNoteOnMessageProcessor(this, midiCodeLookup, m_timecodeMessageProcessor);
            // One sender per strip, indexed by channel, each calling SendVPotDelta with its own
            // channel.
            m_vPotSenders = Enumerable.Range(0, NumPortChannels)
                .Select(channel => new DeltaAccumulatorAndDelayedSender(channel, MinVPotDeltaIntervalMs, SendVPotDelta))
                .ToArray();
        }

        public DawType DawType { get; }

        /// <summary>
        /// The number of the port this handler is installed on (0 before it is).
        /// </summary>
        public int PortIndex => MidiHandler?.MidiPort?.Index ?? 0;

        private static McuMidiCodeDictionary CreateMidiCodeDictionary(DawType dawType)
        {
            // All three Pyramix types share one table; any DAW type not listed uses the standard
            // codes.
            switch (dawType)
            {
                case DawType.StudioOne:
                    return new StudioOneMidiCodeDictionaryAdditions();
                case DawType.Pyramix:
                case DawType.WorldPremierPyramix:
                case DawType.WorldPremierPyramix2020:
                    return new PyramixMidiCodeDictionaryAdditions();
                case DawType.Mixbus:
                    return new MixbusMidiCodeDictionaryAdditions();
                case DawType.Reaper:
                    return new ReaperMidiCodeDictionaryAdditions();
                default:
                    return new McuMidiCodeDictionary();
            }
        }

        public override OutgoingMessagePortBehaviour GetOutgoingMessagePortBehaviour(DawControlMessage msg)
        {
            // Every outgoing message goes straight through, with no per-message rule as HUI has.
            return OutgoingMessagePortBehaviour.StraightThrough;
        }

        protected override MidiSequence BuildMidiSequence(int portChan, DawControlMessage msg, DawControlValue value, out bool? tallyExpected)
        {
            // Only a V-Pot turn on a strip channel is deferred, and null is returned because the
            // sender transmits it itself. Other channels, and all other messages, go to the
            // builder.
            if (msg == DawControlMessage.ChVPot && portChan >= 0 && portChan < NumPortChannels)
            {
                // Sent now or summed and sent when the interval is up.
                tallyExpected = true;
                m_vPotSenders[portChan].SendNowOrLaterAsRequired(value);
                return null;
            }

            return m_midiSequenceBuilder.BuildSendMessageMidiSequence(portChan, msg, value, out tallyExpected, out _);
        }

        private void SendVPotDelta(int channel, IntDawControlValue value)
        {
            // Called by a strip's sender, possibly after the interval. With no MIDI handler
            // installed, the delta is dropped.
            MidiHandler?.TxMidiSequence(m_midiSequenceBuilder.BuildSendMessageMidiSequence(channel, DawControlMessage.ChVPot, value, out _, out _));
        }

        public override void ReceiveNoteOn(int channel, int note, int velocity)
        {
            m_noteOnMessageProcessor.ProcessNoteOn(note, velocity);
        }

        public override void ReceiveNoteOff(int channel, int note, int velocity)
        {
            // A note-off is passed on as a note-on with velocity 0, so both forms of release reach
            // the processor the same way.
            m_noteOnMessageProcessor.ProcessNoteOn(note, 0);
        }

        public override void ReceiveController(int channel, int controller, int value)
        {
            // Controllers from 0x30 up to 0x30 + NumPortChannels - 1 set the ring of strip
            // controller - 0x30. Any other controller is taken as a timecode character.
            if (controller >= VPotRingControllerBase && controller < VPotRingControllerBase + NumPortChannels)
            {
                UpdateVPotLeds(controller - VPotRingControllerBase, (byte)value, DawControlMessage.ChVPot, DawControlMessage.ChVPotLed);
            }
            else
            {
                m_timecodeMessageProcessor.ProcessSingleCharFromControllerMessage(controller, value);
            }
        }

        /// <summary>
        /// A fader position from the DAW: channels 0 to 7 are the strips, 8 the master fader.
        /// </summary>
        public override void ReceivePitchWheel(int channel, int controller, int value)
        {
            // The two pitch-wheel data bytes are joined into a ten-bit position with the HUI
            // builder's helper, and this DAW's gain law turns that position into dB.
            var dB = m_dawFaderGainLaw.DawFaderPosToDb(HuiMidiSequenceBuilder.CombineLsbMsbToTenBitValue(value, controller));
            if (channel == MasterFaderChannel)
            {
                InvokeActionHandler(DawControlMessage.MasterFader, 0, new DoubleDawControlValue(dB));
            }
            else if (channel < NumPortChannels)
            {
                InvokeActionHandler(DawControlMessage.Fader, channel, new DoubleDawControlValue(dB));
            }
        }

        public override void ReceiveDawSystemExclusive(byte[] data)
        {
            if (!McuSysExUtils.IsMcuSysEx(data))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Ignoring SysEx that isn't MCU's");
                return;
            }

            var payload = McuSysExUtils.GetMcuSysExDataPayload(data);
            // For id 0x10 the whole SysEx goes to the timecode processor. Every other id goes to
            // the handshake, but only when the owner's manager is an McuConnectionManager.
            if (payload[0] == TimecodeSysExId)
            {
                m_timecodeMessageProcessor.ProcessMultipleCharsFromSysExMessage(data);
            }
            else
            {
                (m_owner.DawControlProtocolConnectionManager as McuConnectionManager)?.ProcessSysEx(payload);
            }
        }

        private void OnTimecodeMessageUpdated(object sender, EventArgs e)
        {
            // Both strings are raised on every update: Timecode from FullTimecodeString and
            // TimecodeRaw from FullRawTimecodeString.
            InvokeActionHandler(DawControlMessage.Timecode, 0, new StringDawControlValue(m_timecodeMessageProcessor.FullTimecodeString));
            InvokeActionHandler(DawControlMessage.TimecodeRaw, 0, new StringDawControlValue(m_timecodeMessageProcessor.FullRawTimecodeString));
        }

        public void Dispose()
        {
            // McuInterface.Dispose reaches this loop through its protocol handler.
            foreach (var vPotSender in m_vPotSenders)
            {
                vPotSender.Dispose();
            }
        }
    }
}
