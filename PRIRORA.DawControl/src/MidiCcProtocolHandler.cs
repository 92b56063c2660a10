/*
 * Sends MIDI control-change and bank-plus-program messages through an assigned MidiHandler, and
 * forwards CC actions to an installed handler. Nothing is sent while MidiHandler is null. Every
 * Receive method has an empty body, so incoming MIDI is dropped unless a subclass overrides one of
 * the virtual methods.
 */
#region

using System.Diagnostics;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;

#endregion

namespace PRIRORA.DawControl
{
    public class MidiCcProtocolHandler : IMidiInterface
    {
        /// <summary>
        /// With the switch at Warning, the Information traces below stay off unless the level is
        /// lowered.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MidiCcProtocolHandler", SourceLevels.Warning);
        /// <summary>
        /// Sixteen, the number of MIDI channels on one port.
        /// </summary>
        public static int NumPortChannels => 0x10;
        public IDawControlInterface Controller { get; set; }
        public MidiHandler MidiHandler { get; set; }
        /// <summary>
        /// Stays null until InstallCallbackMidiCcActionHandler runs. Until then,
        /// InvokeActionHandler does nothing.
        /// </summary>
        private IMidiCcActionHandler MidiCcActionHandler { get; set; }

        public void InstallCallbackMidiCcActionHandler(CallbackMidiCcActionHandler  handler)
        {
            MidiCcActionHandler = handler;
        }

        public virtual void SendMidiCcMessage(int channel, int midiCc, int valueToSend)
        {

            var midiMessage = new ControlChangeMessage(channel, midiCc, valueToSend);
            // Checking the switch first avoids building the interpolated string when Information
            // is filtered out.
            if (s_trace.Switch.ShouldTrace(TraceEventType.Information))
            {
                s_trace.TraceEvent(TraceEventType.Information, $"SendMidiMessageToPort called with {midiMessage}");
            }
            MidiHandler?.TxMsg(midiMessage.ToBinary(), 0);
        }

        public virtual void SendProgramChangeMessage(int channel, int bank, int subBank, int programChange)
        {
            // This is standard MIDI bank select: CC 0 carries the bank MSB and CC 32 the LSB. Both
            // must come before the program change for it to select within that bank, which is why
            // the sequence keeps this order.
            var bankMessage = new ControlChangeMessage(channel, 0x00, bank);
            var subBankMessage = new ControlChangeMessage(channel, 0x20, subBank);
            var programChangeMessage = new ProgramChangeMessage(channel, programChange);

            var sequence = new MidiSequence(new MidiMessage[] { bankMessage, subBankMessage, programChangeMessage });
            if (s_trace.Switch.ShouldTrace(TraceEventType.Information))
            {
                s_trace.TraceEvent(TraceEventType.Information, $"SendProgramChangeMessage called on channel:{channel} bank:{bank} subBank:{subBank} programChange:{programChange}");
            }
            // All three messages go out as one sequence, and a null MidiHandler silently drops it.
            MidiHandler?.TxMidiSequence(sequence);
        }

        public void ReceiveNoteOn(int channel, int note, int velocity)
        {
            // Placeholder
        }
        public void ReceiveNoteOff(int channel, int note, int velocity)
        {
            // Placeholder
        }
        public void ReceiveAfterTouch(int channel, int note, int pressure)
        {
            // Placeholder
        }

        public virtual void ReceiveController(int channel, int controller, int value)
        {
            // Placeholder
        }
        public virtual void ReceiveChannelPressure(int channel, int value)
        {
            // Placeholder
        }
        public virtual void ReceivePitchWheel(int channel, int controller, int value)
        {
            // Placeholder
        }
        public virtual void ReceiveQuarterFrame(byte[] data)
        {
            // Placeholder
        }
        public virtual void ReceiveRetransmit(byte[] data)
        {
             // Placeholder
        }
        public virtual void ReceiveRealtimeSystemExclusive(byte[] data)
        {
            // Placeholder
        }

        public virtual void ReceivePriroraSystemExclusive(byte[] data)
        {
             // Placeholder
        }

        public virtual void ReceiveDawSystemExclusive(byte[] data)
        {
            // Placeholder
        }

        public void InvokeActionHandler(int chan, int midiCc, int value)
        {
            MidiCcActionHandler?.ExecuteAction(chan, midiCc, value);
        }
    }
}
