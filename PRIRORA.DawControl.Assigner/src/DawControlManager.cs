/*
 * Keeps, for each DAW port number, the DawType selected for it and the HUI or MCU protocol
 * interface built for that type. There is one instance per process, reachable through
 * TheDawControlManager. SetPortDawType replaces a port's interface and uses the subclass's
 * TryConfigurePort or TryResetPort to set the port's MIDI mode. SendMessage resolves the
 * destination ports from an outgoing port behaviour and forwards the value to each port's protocol
 * handler, merging their tally expectations. Each port's CallbackDawActionHandler is created once
 * in the constructor and installed into every new interface, so callbacks registered by message
 * handlers survive changes of DAW type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner
{
    public abstract class DawControlManager : IManagesDawPorts
    {
        /// <summary>
        /// Every port is configured or reset in this single mode.
        /// </summary>
        private const MidiPortMode DawPortMode = MidiPortMode.DawControlProtocolConnection;

        public const bool UseHandshakingDefaultValue = true;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DawControlManager",
            SourceLevels.Information);

        /// <summary>
        /// Set by the constructor. DawControlMessageHandler reaches the manager through this
        /// property, so a concrete manager has to be constructed before any handler.
        /// </summary>
        public static DawControlManager TheDawControlManager { get; private set; }

        /// <summary>
        /// Created once per port and never replaced. CallbackDawActionHandler registrations
        /// therefore stay valid when the protocol interface changes.
        /// </summary>
        private readonly Dictionary<int, CallbackDawActionHandler> m_portDawActionHandlers =
            new Dictionary<int, CallbackDawActionHandler>();

        /// <summary>
        /// A null value means the port has no protocol selected, while a missing key means the port
        /// number is outside the DAW port range.
        /// </summary>
        private readonly Dictionary<int, IDawControlInterface> m_portDawControlInterfaces =
            new Dictionary<int, IDawControlInterface>();
        /// <summary>
        /// The type map and the interface map have separate locks, and none of the methods here
        /// holds both locks at the same time.
        /// </summary>
        private readonly object m_portDawControlInterfaceLock = new object();

        private readonly Dictionary<int, DawType> m_portDawType = new Dictionary<int, DawType>();
        private readonly object m_portDawTypeLock = new object();

        protected abstract bool TryResetPort(int portNum, MidiPortMode mode);
        protected abstract bool TryConfigurePort(int portNum, MidiPortMode newMode, IMidiInterface midiInterface);

        public abstract bool GetIsMasterPort(int portNum);

        /// <summary>
        /// SendMessage treats the first element of the returned list as the port of the master
        /// interface.
        /// </summary>
        public abstract IReadOnlyList<int> GetAllPortsOnSameDawAsPort(int portNum);


        /// <summary>
        /// Asserts that this is the only instance, then fills every DAW port in the regularity
        /// range with Unset, no interface and a fresh callback handler.
        /// </summary>
        protected DawControlManager()
        {
            PriroraAssert.Assert(TheDawControlManager == null, "DawControlManager: There can be only one.");

            TheDawControlManager = this;
            foreach (int portNum in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DawPortNumber))
            {
                m_portDawType[portNum] = DawType.Unset;
                m_portDawControlInterfaces[portNum] = null;
                m_portDawActionHandlers[portNum] = new CallbackDawActionHandler(this, portNum);
            }
        }

        /// <summary>
        /// For an out-of-range port the assert fires and TryGetValue leaves the result null.
        /// </summary>
        public CallbackDawActionHandler GetCallbackDawActionHandler(int portNum)
        {
            PriroraAssert.Assert(portNum >= AssignerRegularityHelper.Min(AssignerRegularity.DawPortNumber) &&
                             portNum <= AssignerRegularityHelper.Max(AssignerRegularity.DawPortNumber),
                $"DawControlManager: GetCallbackDawActionHandler: Port number out of range at {portNum}");

            m_portDawActionHandlers.TryGetValue(portNum, out CallbackDawActionHandler callbackDawActionHandler);

            return callbackDawActionHandler;
        }

        /// <summary>
        /// Returns null both for a port with no protocol and for an invalid port, but only the
        /// invalid port is traced.
        /// </summary>
        public IDawControlInterface GetDawControlInterface(int portNum)
        {
            IDawControlInterface interfaceValue = null;
            lock (m_portDawControlInterfaceLock)
            {
                if (!m_portDawControlInterfaces.TryGetValue(portNum, out interfaceValue))
                {
                    s_trace.TraceEvent(TraceEventType.Error, "GetDawMidiInterface called with invalid portNum {0}",
                        portNum);
                }
            }

            return interfaceValue;
        }

        /// <summary>
        /// The new type is recorded first. Then an interface is built for it (or none), the port is
        /// configured or reset, and finally the old interface is swapped out.
        /// </summary>
        public void SetPortDawType(int portNum, DawType dawType, bool useHandshaking = UseHandshakingDefaultValue)
        {
            if (!IsValidPortNumber(portNum))
            {
                s_trace.TraceEvent(TraceEventType.Error, "SetPortDawType passed invalid portNum {0}", portNum);
                return;
            }

            bool portDawTypeChanged = false;
            bool isMasterPort = GetIsMasterPort(portNum);
            IDawControlInterface newDawControlInterface = null;

            lock (m_portDawTypeLock)
            {
                // The type is compared and updated under the lock. Calling again with the current
                // type returns early, so the interface is not rebuilt and the port is not touched.
                if (m_portDawType[portNum] != dawType)
                {
                    portDawTypeChanged = true;
                    m_portDawType[portNum] = dawType;
                }
            }

            if (!portDawTypeChanged)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "SetPortDawType DAW control port {0} already set to {1} {2}.",
                    portNum, dawType.ToDescription(), isMasterPort ? "Master" : "Extender");
                return;
            }

            // HUI-based types get a HuiInterface. MCU-based types get an McuInterface, which also
            // receives the exact type.
            if (dawType.IsHuiProtocolBased())
            {
                newDawControlInterface = new HuiInterface(isMasterPort, useHandshaking);
            }
            else if (dawType.IsMcuProtocolBased())
            {
                newDawControlInterface = new McuInterface(isMasterPort, dawType, useHandshaking);
            }
            else if (dawType == DawType.Unset)
            {
                newDawControlInterface = null;
            }
            else
            {
                // For a type with no protocol, an error is traced and an assert fires. The port
                // then falls through to the same reset path as Unset.
                newDawControlInterface = null;;
                s_trace.TraceEvent(TraceEventType.Error, $"Cannot create an IDawControlInterface for the protocol \"{dawType}\"");
                PriroraAssert.Assert(false, "An IDawControlInterface cannot be created for " + dawType);
            }

            // When there is no interface, the port is returned to DawPortMode through the
            // subclass's reset.
            if (newDawControlInterface == null)
            {
                if (!TryResetPort(portNum, DawPortMode))
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                        $"Could not reset the MidiPortMode of port number {portNum}");
                }
            }
            else
            {
                // The port's persistent callback handler is installed before the port is
                // configured and handshaking starts. Input parsed by the new protocol handler
                // therefore reaches callbacks that were already registered for this port.
                newDawControlInterface.DawProtocolHandler.InstallCallbackDawActionHandler(
                    GetCallbackDawActionHandler(portNum));

                if (!TryConfigurePort(portNum, DawPortMode, newDawControlInterface.DawProtocolHandler))
                {
                    PriroraAssert.Assert(false, $"Failed to set IP MIDI port to {DawPortMode}");
                }

                newDawControlInterface.DawControlProtocolConnectionManager.StartConnectionHandshaking();
            }

            // The previous interface is disposed if it implements IDisposable, and it is replaced
            // in the same locked step.
            lock (m_portDawControlInterfaceLock)
            {
                (m_portDawControlInterfaces[portNum] as IDisposable)?.Dispose();
                m_portDawControlInterfaces[portNum] = newDawControlInterface;
            }

            s_trace.TraceEvent(TraceEventType.Information, "SetPortDawType set {0} to {1} {2}.", portNum,
                dawType.ToDescription(), isMasterPort ? "Master" : "Extender");
        }

        /// <summary>
        /// Affects only the interface that currently exists. An interface built later by
        /// SetPortDawType takes its handshaking setting from that call instead.
        /// </summary>
        public void SetUseHandshakingForDawPort(int portNum, bool useHandshaking)
        {
            if (!IsValidPortNumber(portNum))
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    "SetUseHandshakingForDawPort passed invalid portNum {0}", portNum);
                return;
            }

            IDawControlInterface dawControlInterface;
            lock (m_portDawControlInterfaceLock)
            {
                dawControlInterface = m_portDawControlInterfaces[portNum];
            }

            if (dawControlInterface != null)
            {
                dawControlInterface.DawControlProtocolConnectionManager.ShouldProcessHandshakeMessages =
                    useHandshaking;
            }
        }

        /// <summary>
        /// An explicit behaviour wins. Otherwise the port's protocol handler chooses one for the
        /// message, and the behaviour falls back to SendToSourcePort when the port has no interface
        /// or the handler returns null.
        /// </summary>
        public void SendMessage(int portNum, int portChannel,
            DawControlMessage dawControlMessage, DawControlValue value,
            out bool? tallyExpected,
            OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null)
        {
            OutgoingMessagePortBehaviour portBehaviour;

            if (outgoingMessagePortBehaviour.HasValue)
            {
                portBehaviour = outgoingMessagePortBehaviour.Value;
            }
            else
            {
                IDawControlInterface dawControlInterface;
                lock (m_portDawControlInterfaceLock)
                {
                    dawControlInterface = m_portDawControlInterfaces[portNum];
                }

                portBehaviour = dawControlInterface?.DawProtocolHandler.GetOutgoingMessagePortBehaviour(
                    dawControlMessage)
                                ?? OutgoingMessagePortBehaviour.SendToSourcePort;
            }

            IReadOnlyList<int> allPortsOnSameDawAsSourcePort = GetAllPortsOnSameDawAsPort(portNum);
            IReadOnlyList<int> destinationPorts;
            // For example, if port 3 shares a DAW with ports [2, 3, 4], SendToSourcePort gives
            // [3], SendOnceOnPortsMasterInterface gives [2], and SendOnAllPortsConnectedToDaw
            // gives [2, 3, 4].
            switch (portBehaviour)
            {
                case OutgoingMessagePortBehaviour.SendToSourcePort:
                    destinationPorts = new[] { portNum };
                    break;
                case OutgoingMessagePortBehaviour.SendOnceOnPortsMasterInterface:
                    destinationPorts = new[]{allPortsOnSameDawAsSourcePort[0]};
                    break;
                case OutgoingMessagePortBehaviour.SendOnAllPortsConnectedToDaw:
                    destinationPorts = allPortsOnSameDawAsSourcePort;
                    break;
                default:
                    // For an unsupported behaviour nothing is sent, and tallyExpected ends up
                    // false.
                    destinationPorts = Array.Empty<int>();
                    s_trace.TraceEvent(TraceEventType.Error,
                        $"SendMessage got unsupported port behaviour {portBehaviour}");
                    break;
            }
            SendMessageToInterfaces(destinationPorts, portChannel, dawControlMessage, value, out tallyExpected);
        }

        /// <summary>
        /// Merges the tally expectations: any true wins, and null replaces false but never true.
        /// Reports of false, null and true become null after the second port and true after the
        /// third. Ports without an interface are skipped.
        /// </summary>
        private void SendMessageToInterfaces(IReadOnlyList<int> portNumbers, int portChannel,
            DawControlMessage dawControlMessage, DawControlValue value, 
            out bool? tallyExpected)
        {
            tallyExpected = false;
            foreach (int portNum in portNumbers)
            {
                IDawControlInterface dawControlInterface = GetDawControlInterface(portNum);
                if (dawControlInterface != null)
                {
                    // The interpolated string is built only when verbose tracing is enabled.
                    if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose,
                            $"SendMessageToInterfaces: sending out message {dawControlMessage} on port {portNum} channel {portChannel} with value {value}");
                    }

                    dawControlInterface.DawProtocolHandler.SendMessageToDaw(portChannel, dawControlMessage,
                        value, out bool? interfaceTallyExpected);
                    if (interfaceTallyExpected == true)
                    {
                        tallyExpected = true;
                    }
                    else if (interfaceTallyExpected == null && tallyExpected == false)
                    {
                        tallyExpected = null;
                    }
                }
            }
        }

        /// <summary>
        /// Has no range check of its own; the terminal commands check the range before calling.
        /// </summary>
        public DawType GetDawPortType(int portNum)
        {
            lock (m_portDawTypeLock)
            {
                return m_portDawType[portNum];
            }
        }

        /// <summary>
        /// Inclusive bounds of the DawPortNumber regularity.
        /// </summary>
        protected static bool IsValidPortNumber(int portNumber)
        {
            return portNumber >= AssignerRegularityHelper.Min(AssignerRegularity.DawPortNumber) 
                   && portNumber <= AssignerRegularityHelper.Max(AssignerRegularity.DawPortNumber);
        }
    }
}
