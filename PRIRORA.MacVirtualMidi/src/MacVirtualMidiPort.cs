/*
 * Exposes one virtual Core MIDI port to the application as an IMidiPort and IVirtualMidiPort.
 * Construction creates a CoreMidiVirtualEndpointPair under the port label, hooks its
 * MessageReceived event to RxMsg, and creates two assigner controls through which the source and
 * destination endpoint unique IDs can be changed. Outgoing bytes enter through TxMsg and go to the
 * driver as one packet stamped for immediate delivery, while incoming packets are forwarded one by
 * one to MidiHandler. Mode changes go through TryResetPort and TryConfigurePort, which consult the
 * optional inhibitor first and raise PortModeChanged when they proceed.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.MacVirtualMidi.CoreMidi;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.VirtualMidi;

namespace PRIRORA.MacVirtualMidi
{
    public class MacVirtualMidiPort : IMidiPort, IVirtualMidiPort
    {
        private static readonly SeverityTraceSource s_trace =
            new(nameof(MacVirtualMidiPort), SourceLevels.Information);

        /// <summary>
        /// Written only through the PortMode setter, so every change raises PortModeChanged.
        /// </summary>
        private MidiPortMode m_portMode;

        /// <summary>
        /// Optional; when null, every mode change is allowed.
        /// </summary>
        private readonly IInhibitsVirtualMidiPortMode m_portModeInhibitor;
        
        /// <summary>
        /// Created in InitialisePort and cleared in DestroyPort; TxMsg skips the send when it is
        /// null.
        /// </summary>
        private CoreMidiVirtualEndpointPair m_driver;
        
        /// <summary>
        /// Limits how often send failures are logged, not whether they are caught.
        /// </summary>
        private readonly HotThrottler m_throttler;
        
        /// <summary>
        /// Assigner controls keyed by the port Index. Their DisplayChanged events drive unique-ID
        /// changes on the driver.
        /// </summary>
        private EventAssignerControl m_sourceEndpointIdControl;
        
        private EventAssignerControl m_destinationEndpointIdControl;
        
        /// <summary>
        /// Order matters. PortMode is set before anyone can subscribe, so its initial
        /// PortModeChanged raise reaches no handler. The driver must exist before
        /// CreateUniqueIdControls, whose handlers read m_driver. A driver creation failure
        /// propagates out of the constructor.
        /// </summary>
        public MacVirtualMidiPort(
            string name, int port, IInhibitsVirtualMidiPortMode portModeInhibitor = null,
            MidiPortMode portMode = MidiPortMode.Unassigned)
        {
            Label = name;
            Index = port;

            PortMode = portMode;
            m_portModeInhibitor = portModeInhibitor;

            MidiHandler = new SingleThreadingMidiHandler(this);
            // Sane throttling defaults.
            m_throttler = new HotThrottler(
                heatUpAmount: 0.1,
                coolDownDelayMs: 1000,
                coolDownRate: 0.5);

            InitialisePort();
            CreateUniqueIdControls();
        }

        public string Label { get; }

        public int Index { get; }
        
        public MidiHandler MidiHandler { get; }

        public MidiPortMode PortMode
        {
            get
            {
                return m_portMode;
            }
            
            private set
            {
                m_portMode = value;
                OnPortModeChanged();
            }
        }

        /// <summary>
        /// If the inhibitor allows the change, this detaches the MIDI interface and sets the mode
        /// to Unassigned; the mode argument is used only for the inhibitor check. On refusal
        /// nothing changes.
        /// </summary>
        public bool TryResetPort(MidiPortMode mode)
        {
            if (m_portModeInhibitor?.PortModeIsInhibited(PortMode, mode) ?? false)
            {
                return false;
            }
            
            InstallMidiInterface(null);
            PortMode = MidiPortMode.Unassigned;
            
            return true;
        }

        /// <summary>
        /// On refusal nothing changes. Otherwise the interface is installed before PortMode is
        /// updated, so PortModeChanged handlers already see the new interface.
        /// </summary>
        public bool TryConfigurePort(MidiPortMode newMode, IMidiInterface midiInterface)
        {
            if (m_portModeInhibitor?.PortModeIsInhibited(PortMode, newMode) ?? false)
            {
                return false;
            }
            
            InstallMidiInterface(midiInterface);
            PortMode = newMode;
            
            return true;
        }
        
        /// <summary>
        /// Writes an indented diagnostic dump to the console. The preamble prefixes each line and
        /// is extended by four spaces for the handler's own dump.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine(preamble + nameof(MacVirtualMidiPort) + ":");
            Console.WriteLine(preamble + "  Label: " + Label);
            Console.WriteLine(preamble + $"  {nameof(Index)}: {Index}");
            Console.WriteLine(preamble + $"  Port Mode: {m_portMode}");
            Console.WriteLine(preamble + "  Port Inhibitor Present: " + (m_portModeInhibitor == null ? "False" : "True"));

            Console.WriteLine(m_driver != null ? $"{preamble}  Driver {m_driver} present." : preamble + "  Driver is null.");
            
            Console.WriteLine(preamble + $"  {nameof(MidiHandler)}:");
            MidiHandler.Show(preamble + "    ");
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
        
        #region MacVirtualMidi port functionality.

        /// <summary>
        /// CoreMidiVirtualEndpointPair throws when any native object cannot be created. m_driver is
        /// non-null here only if the pair was built, so DestroyPort runs only for a driver that
        /// exists.
        /// </summary>
        private void InitialisePort()
        {
            // Initialising the underlying driver can throw, ensure proper clean-up
            // before re-throwing.
            try
            {
                m_driver = new CoreMidiVirtualEndpointPair(Label);
                // Subscribe to receiving messages from other MIDI clients.
                m_driver.MessageReceived += RxMsg;
            }
            catch (Exception)
            {
                if (m_driver != null)
                {
                    DestroyPort();
                }
                
                // Re-throw for the port manager.
                throw;
            }
        }

        /// <summary>
        /// Detaches RxMsg before disposing the driver, so the handler is gone before the native
        /// endpoints are released. Failures are logged with the port label and then rethrown.
        /// </summary>
        private void DestroyPort()
        {
            try
            {
                m_driver.MessageReceived -= RxMsg;
                m_driver.Dispose();
                m_driver = null;
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Could not destroy MacVirtualMidi port {0}: {1}", Label, ex);
                throw;
            }
        }

        /// <summary>
        /// Control names come from the enum member names, giving "MidiEndpointId.Source" and
        /// "MidiEndpointId.Destination". The port Index tells apart ports that share those names.
        /// </summary>
        private void CreateUniqueIdControls()
        {
            // NOTE: with network applications, there is a risk of IP port clashing for multiple ports of the
            // same type and name. This has not been seen on macOS so far. Windows network applications may
            // be more at risk.
            m_sourceEndpointIdControl = new EventAssignerControl(
                $"MidiEndpointId.{nameof(MidiEndpointIdDirection.Source)}",
                AssignerRegularity.RealEvent,
                Index);
            m_sourceEndpointIdControl.DisplayChanged += SourceEndpointIdControlOnDisplayChanged;
            
            m_destinationEndpointIdControl = new EventAssignerControl(
                $"MidiEndpointId.{nameof(MidiEndpointIdDirection.Destination)}",
                AssignerRegularity.RealEvent,
                Index);
            m_destinationEndpointIdControl.DisplayChanged += DestinationEndpointIdControlOnDisplayChanged;
        }

        /// <summary>
        /// Ignores a value equal to the current ID and never passes 0 to the driver. Any ID that is
        /// not applied is answered by sending back the ID the driver held beforehand; for example,
        /// with current ID 1234, a request for 0 sends 1234 back.
        /// </summary>
        private void SourceEndpointIdControlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is RealValueEventArgs realValue)
            {
                int newSourceUniqueId = Convert.ToInt32(realValue.RealValue);
                int currentSourceUniqueId = m_driver.SourceUniqueId;
                if (newSourceUniqueId != currentSourceUniqueId)
                {
                    bool success = false;
                    if (newSourceUniqueId != 0)
                    {
                        success = m_driver.SetSourceEndpointUniqueId(newSourceUniqueId);
                    }
                    
                    // Revert the ID if we couldn't set it, by sending the current ID back to the collective.
                    if (!success)
                    {
                        m_sourceEndpointIdControl.Send(new RealValueEventArgs(currentSourceUniqueId));
                    }
                }
            }
        }
        
        /// <summary>
        /// Mirrors SourceEndpointIdControlOnDisplayChanged for the destination endpoint, using the
        /// destination ID and control.
        /// </summary>
        private void DestinationEndpointIdControlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is RealValueEventArgs realValue)
            {
                int newDestinationUniqueId = Convert.ToInt32(realValue.RealValue);
                int currentDestinationUniqueId = m_driver.DestinationUniqueId;
                
                if (newDestinationUniqueId != currentDestinationUniqueId)
                {
                    bool success = false;
                    if (newDestinationUniqueId != 0)
                    {
                        success = m_driver.SetDestinationEndpointUniqueId(newDestinationUniqueId);
                    }
                    
                    // Revert the ID if we couldn't set it, by sending the current ID back to the collective.
                    if (!success)
                    {
                        m_destinationEndpointIdControl.Send(new RealValueEventArgs(currentDestinationUniqueId));
                    }
                }
            }
        }
        
        /// <summary>
        /// Sends one message stamped for immediate delivery, then sleeps msDelayAfterSend
        /// milliseconds on the caller's thread. Any failure, including null or empty data, is
        /// logged subject to the throttler and then swallowed, except in development mode, where it
        /// is rethrown.
        /// </summary>
        public void TxMsg(byte[] data, int msDelayAfterSend = 0)
        {
            try
            {
                if (data == null || data.Length == 0)
                {
                    throw new ArgumentNullException(nameof(data));
                }
                
                var packet = new MidiPacket(CoreMidiVirtualEndpointPair.MidiTimestampNow, data);
                // A null driver turns the send into a silent no-op, but the delay still applies.
                m_driver?.Send(packet);
                
                Thread.Sleep(msDelayAfterSend);
            }
            catch (Exception ex)
            {
                if (!m_throttler.ShouldThrottle())
                {
                    s_trace.TraceEvent(
                        TraceEventType.Error, 0, "Could not send on MacVirtualMidi port {0}: {1}", Label, ex);
                }
                
                if (ProcessUtil.IsInDevelopmentMode)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs on the driver's receive callback. Each packet's bytes are passed on separately with
        /// its timestamp dropped, so a batch of n packets becomes n RxSingleMessage calls.
        /// </summary>
        private void RxMsg(object sender, MidiPacketsEventArgs e)
        {
            // For now, chunking packets (characterised as multiple packets containing a
            // SysExStart packet end ending with a SysExEnd packet) is left to the
            // MidiDevice layer, across all ports.
            foreach (MidiPacket packet in e.Packets)
            {
                // Meant to be a thread-safe call to the port assigner.
                MidiHandler.RxSingleMessage(packet.GetBytes());
            }
        }
        
        #endregion
    }
}
