/*
 * Maps each virtual MIDI port to its layer's port range to answer which ports share a DAW and
 * which is the master, the range's first port. It forwards port reset and configuration to the
 * virtual MIDI port with that number.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DawControlAssigner;
using PRIRORA.MidiUtilsLib;
using PRIRORA.VirtualMidi;

namespace PRIRORA.ControlRoomCore.Daw
{
    /// <summary>
    /// The program's DAW ports are its virtual MIDI ports, each layer of ports serving one DAW
    /// with its first port as the master.
    /// </summary>
    public class VirtualMidiDawControlManager : DawControlManager
    {
        public override bool GetIsMasterPort(int portNum)
        {
            return GetPortRangeOfDaw(portNum).First == portNum;
        }

        public override IReadOnlyList<int> GetAllPortsOnSameDawAsPort(int portNum)
        {
            return GetPortRangeOfDaw(portNum).AllPortsInRange.ToList();
        }

        protected override bool TryResetPort(int portNum, MidiPortMode mode)
        {
            // Returns false both when no virtual port has that number and when that port's own
            // reset fails; configuration below behaves the same.
            return VirtualMidiPortManager.Instance.TryGetVirtualMidiPort(portNum, out var port) && port.TryResetPort(mode);
        }

        protected override bool TryConfigurePort(int portNum, MidiPortMode newMode, IMidiInterface midiInterface)
        {
            return VirtualMidiPortManager.Instance.TryGetVirtualMidiPort(portNum, out var port) && port.TryConfigurePort(newMode, midiInterface);
        }

        private static VirtualMidiPortRange GetPortRangeOfDaw(int portNum)
        {
            // Goes from port to layer, then from layer to that layer's range, so every port of one
            // layer yields the same range.
            return LayerAndVirtualMidiPortMapping.GetVirtualMidiPortRangeForLayer(LayerAndVirtualMidiPortMapping.GetLayerForVirtualMidiPort(portNum));
        }
    }
}
