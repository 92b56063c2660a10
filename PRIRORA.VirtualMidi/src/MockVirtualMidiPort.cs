/*
 * Implements a virtual port that keeps its mode in memory and only traces outgoing data instead of
 * sending it. Mode changes go through TryConfigurePort, which asks the optional inhibitor first,
 * installs the MIDI interface on the port's own MidiHandler, then sets PortMode, whose setter
 * raises PortModeChanged.
 */
using System;
using PRIRORA.Severity;
using PRIRORA.MidiUtilsLib;
using PRIRORA.UtilsLib;
using System.Diagnostics;

namespace PRIRORA.VirtualMidi
{
    public class MockVirtualMidiPort : IVirtualMidiPort, PRIRORA.MidiUtilsLib.IMidiPort
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MockVirtualMidiPort", SourceLevels.Information);
        private MidiPortMode m_portMode;
        private readonly IInhibitsVirtualMidiPortMode m_portModeInhibitor;
        private readonly string m_name;

        public int Index { get; }
        public MidiPortMode PortMode
        {
            get => m_portMode;
            
            private set
            {
                m_portMode = value;
                // Every assignment raises the event, even when the value is unchanged.
                OnPortModeChanged();
            }
        }
        public MidiHandler MidiHandler { get; set; }

        public bool TryResetPort(MidiPortMode mode)
        {
            // Only checks that mode isn't Open; the stored mode and handler are left untouched and
            // the result is always true.
            PriroraAssert.Assert(mode != MidiPortMode.Open);
            return true;
        }

        public bool TryConfigurePort(MidiPortMode newMode, IMidiInterface midiInterface)
        {
            // Without an inhibitor every change is allowed; a refusal returns before the interface
            // is installed, so the handler keeps its old interface.
            if (m_portModeInhibitor != null && m_portModeInhibitor.PortModeIsInhibited(PortMode, newMode))
            {
                return false;
            }

            InstallMidiInterface(midiInterface);

            PortMode = newMode;
            return true;
        }

        public MockVirtualMidiPort(string name, int port, IInhibitsVirtualMidiPortMode portModeInhibitor = null, MidiPortMode portMode = MidiPortMode.Closed)
        {
            m_name = name;
            Index = port;
            // Set before the inhibitor is stored and before anyone can subscribe, so this first
            // assignment raises no handlers and is never inhibited.
            PortMode = portMode;
            m_portModeInhibitor = portModeInhibitor;
            MidiHandler = new MidiHandler(this);
        }

        public void Show(string preamble)
        {
            Console.WriteLine(preamble + "MockVirtualMidiPort.");    
            Console.WriteLine(preamble + "  Name: " + m_name);
            Console.WriteLine($"{preamble}  Index: {Index}");
        }

        private void InstallMidiInterface(IMidiInterface midiInterface)
        {
            MidiHandler.InstallMidiInterface(midiInterface);
        }

        private void OnPortModeChanged()
        {
            PortModeChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler PortModeChanged;

        public void TxMsg(byte[] data, int msDelayAfterSend = 0)
        {
            // Nothing is transmitted; only the byte count is traced, and a null data array would
            // throw on Length.
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{m_name} sending TxMsg with {data.Length} byte(s) of data.");
        }
    }
}
