/*
 * Keeps a lock-guarded table of virtual MIDI ports keyed by port number, created on demand through
 * a factory that must be supplied via SetVirtualMidiPortCreator before any port can exist.
 * CreateVirtualMidiPorts fills the table for the Regular3 port range with a shared inhibitor,
 * while the diagnostic commands and other callers add, look up or copy ports through the same
 * lock. Nothing here removes or replaces an entry once added.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.Severity;
using PRIRORA.MidiUtilsLib;
using PRIRORA.MidiUtilsLib.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using AssignerRegularity = PRIRORA.NetworkTypes.AssignerRegularity;
using AssignerRegularityHelper = PRIRORA.NetworkTypes.AssignerRegularityHelper;
using PRIRORA.CmdInterp;

namespace PRIRORA.VirtualMidi
{
    public class VirtualMidiPortManager : Singleton<VirtualMidiPortManager>
    {
        private const string VirtualMidiPortNamePrefix = "PRIRORA V-MIDI Port";
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("VirtualMidiPortManager", SourceLevels.Information);
        private readonly object m_virtualMidiPortsLock = new object();
        private readonly Dictionary<int, IVirtualMidiPort> m_virtualMidiPorts = new Dictionary<int, IVirtualMidiPort>();
        private readonly Diagnostics.Commands m_diagnosticCommands = new Diagnostics.Commands();
        /// <summary>
        /// Null until set; while null every creation attempt logs an error and yields null.
        /// </summary>
        private Func<string, int, IInhibitsVirtualMidiPortMode, IVirtualMidiPort> m_portCreator= null;

        public IInhibitsVirtualMidiPortMode MidiPortModeInhibitor
        {
            get;
            private set;
        }

        /// <summary>
        /// The diagnostic commands are registered with the interpreter once per manager instance.
        /// </summary>
        public VirtualMidiPortManager()
        {
            // For diagnostic purposes only.
            m_diagnosticCommands.Build();
        }

        public void SetVirtualMidiPortCreator(Func<string, int, IInhibitsVirtualMidiPortMode, IVirtualMidiPort> portCreator)
        {
            // Only the first creator is kept; later calls are logged and dropped, so the creator
            // can't be swapped after ports exist.
            if (m_portCreator!= null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SetVirtualMidiPortCreator: Port Creator has already been set, it cannot set more than once. Ignoring...");
                return;
            }
            m_portCreator = portCreator;
        }
        
        /// <summary>
        /// Create the VirtualMidiPorts that will be used by subsequent calls.
        /// </summary>
        public void CreateVirtualMidiPorts(IInhibitsVirtualMidiPortMode portModeInhibitor)
        {
            // Stored for callers, but ports that already exist keep whatever inhibitor they were
            // created with.
            MidiPortModeInhibitor = portModeInhibitor;
            int minPort = AssignerRegularityHelper.Min(AssignerRegularity.Regular3);
            int numRegulars = AssignerRegularityHelper.NumRegulars(AssignerRegularity.Regular3);
            // Ports are numbered from minPort, numRegulars of them; numbers already present are
            // returned as they are, not rebuilt.
            for (int port = minPort; port < minPort + numRegulars; ++port)
            {
                // There will be a VirtualMidiPort for each of the Regular ports
                CreateVirtualMidiPort(port, portModeInhibitor);
            }
            // The logged count is the range size, not the number actually created, so failed or
            // pre-existing ports are counted too.
            s_trace.TraceEvent(TraceEventType.Information, 0, string.Format ("Created {0} Virtual MIDI Ports.", AssignerRegularityHelper.NumRegulars(AssignerRegularity.Regular3)));
        }

        /// <summary>
        /// Create a VirtualMidiPort for the given port number.
        /// </summary>        
        /// <param name="midiPortNumber">The 1-based index to use for this Midi Port</param>
        internal IVirtualMidiPort CreateVirtualMidiPort(int midiPortNumber, IInhibitsVirtualMidiPortMode portModeInhibitor = null)
        {
            lock (m_virtualMidiPortsLock)
            {
                // An existing entry wins over the arguments, so a second call with a different
                // inhibitor returns the original port.
                if (m_virtualMidiPorts.TryGetValue(midiPortNumber, out IVirtualMidiPort virtualMidiPort))
                {
                    return virtualMidiPort;
                }

                if (m_portCreator == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "SetPortCreator has not been called. What type of ports should be created?");
                    return null;
                }

                // For example, port 5 is named "PRIRORA V-MIDI Port 5".
                string portName = string.Format("{0} {1}", VirtualMidiPortNamePrefix, midiPortNumber);
                try
                {
                    virtualMidiPort = m_portCreator(portName, midiPortNumber, portModeInhibitor);
                }
                catch (Exception ex)
                {
                    s_trace.TraceEvent(
                        TraceEventType.Error, 
                        0, 
                        string.Format("Could not create virtual midi port {0} ({1}): {2}", midiPortNumber, portName, ex));

                    // In development mode the failure propagates to the caller; otherwise it
                    // yields null and nothing is added, so a later call retries creation.
                    if (ProcessUtil.IsInDevelopmentMode)
                    {
                        throw;
                    }
                    else
                    {
                        return null;
                    }
                }
                // Add can't hit a duplicate key because the lookup above happened under the same
                // lock.
                m_virtualMidiPorts.Add(midiPortNumber, virtualMidiPort);
                return virtualMidiPort;
            }
        }

        public bool TryGetVirtualMidiPort(int midiPortNumber, out IVirtualMidiPort virtualMidiPort)
        {
            lock (m_virtualMidiPortsLock)
            {
                return m_virtualMidiPorts.TryGetValue(midiPortNumber, out virtualMidiPort);
            }
        }

        
        /// <summary>
        /// Returns a copy of the Dictionary of the currently created VirtualMidiPorts.
        /// </summary>
        internal Dictionary<int, IVirtualMidiPort> GetVirtualMidiPorts()
        {
            lock (m_virtualMidiPortsLock)
            {
                // A shallow copy: callers can iterate without holding the lock or racing new
                // additions, but the port objects are shared.
                return new Dictionary<int, IVirtualMidiPort>(m_virtualMidiPorts);    
            }   
        }
    }
}
