/*
 * A port with an Index whose TxMsg takes bytes and a millisecond delay-after-send argument
 * defaulting to 0.
 */
namespace PRIRORA.MidiUtilsLib
{
    public interface IMidiPort
    {
        int Index { get; }

        void TxMsg(byte[] data, int msDelayAfterSend = 0);
    }
}
