/*
 * Exposes the DAW protocol handler, MIDI CC protocol handler and connection manager.
 */
namespace PRIRORA.DawControl
{
    public interface IDawControlInterface
    {
        DawProtocolHandler DawProtocolHandler { get; }

        MidiCcProtocolHandler MidiCcProtocolHandler { get; }

        DawControlProtocolConnectionManager DawControlProtocolConnectionManager { get; }
    }
}
