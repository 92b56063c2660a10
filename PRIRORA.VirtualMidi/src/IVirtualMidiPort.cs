/*
 * The port contract the manager stores: mode reset and configuration, its MidiHandler, and
 * indented printing.
 */
using PRIRORA.MidiUtilsLib;

namespace PRIRORA.VirtualMidi
{
    public interface IVirtualMidiPort
    {
        bool TryResetPort(MidiPortMode mode);
        bool TryConfigurePort(MidiPortMode newMode, IMidiInterface midiInterface);

        MidiHandler MidiHandler { get; }

        void Show(string preamble);
    }
}
