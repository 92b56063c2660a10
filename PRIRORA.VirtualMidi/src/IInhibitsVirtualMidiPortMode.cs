using PRIRORA.MidiUtilsLib;

namespace PRIRORA.VirtualMidi
{
    /// <summary>
    /// Something which can inhibit port mode changes.
    /// </summary>
    public interface IInhibitsVirtualMidiPortMode
    {
        /// <summary>
        /// Is changing the port from currentMode to modeToVerify inhibited?
        /// </summary>
        bool PortModeIsInhibited(MidiPortMode currentMode, MidiPortMode modeToVerify);
    }
}
