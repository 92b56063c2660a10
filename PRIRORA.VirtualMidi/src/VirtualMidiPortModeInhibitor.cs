using PRIRORA.MidiUtilsLib;

namespace PRIRORA.VirtualMidi
{
    public class VirtualMidiPortModeInhibitor : IInhibitsVirtualMidiPortMode
    {
        /// <summary>
        /// Keeping the same mode is always allowed, and a Closed port may move to any mode.
        /// </summary>
        public bool PortModeIsInhibited(MidiPortMode currentMode, MidiPortMode modeToVerify)
        {
            if (currentMode != modeToVerify)
            {
                // Any change away from a mode other than Closed is refused.
                if (currentMode != MidiPortMode.Closed)
                {
                    // Virtual Midi ports don't ever change their mode, permanently only in one mode
                    return true;
                }
            }
            return false;
        }
    }
}
