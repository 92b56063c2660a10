/*
 * Contract for receivers of decoded MIDI. Channel messages arrive as integer channel, number and
 * value arguments; quarter-frame, retransmit and the three SysEx kinds arrive as raw byte arrays.
 * Each implementer also holds a settable MidiHandler.
 */
namespace PRIRORA.MidiUtilsLib
{
    public interface IMidiInterface
    {
        MidiHandler MidiHandler { get; set; }

        void ReceiveNoteOn(int channel, int note, int velocity);

        void ReceiveNoteOff(int channel, int note, int velocity);

        void ReceiveAfterTouch(int channel, int note, int pressure);

        void ReceiveController(int channel, int controller, int value);

        void ReceiveChannelPressure(int channel, int value);

        void ReceivePitchWheel(int channel, int controller, int value);

        void ReceiveQuarterFrame(byte[] data);

        void ReceiveRetransmit(byte[] data);

        void ReceiveRealtimeSystemExclusive(byte[] data);

        void ReceivePriroraSystemExclusive(byte[] data);

        void ReceiveDawSystemExclusive(byte[] data);
    }
}
