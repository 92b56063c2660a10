/*
 * Keeps the single manager that holds, for each DAW port, the protocol type and the control
 * interface built for it. The constructor registers itself as TheDawControlManager and seeds every
 * DAW port with Unknown, no interface, and its own callback handlers. SetPortDawType builds the
 * interface that matches the protocol, installs those handlers, has the subclass configure or
 * reset the port, starts handshaking, and disposes the old interface. SendMessage picks target
 * ports from the outgoing port behaviour and merges the tally expectations of each port.
 * Subclasses decide master or extender, port configuration, and which ports share a DAW.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DawControl;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using static PRIRORA.NetworkTypes.DawTypeEx;

namespace PRIRORA.DawControlAssigner
{
  using PRIRORA.NetworkTypes;

  public abstract class DawControlManager : IManagesDawPorts
  {
    /// <summary>
    /// Assigned by the constructor; a second construction trips the assert.
    /// </summary>
    public static DawControlManager? TheDawControlManager { get; private set; } = default;

    /// <summary>
    /// Every port this manager configures or resets uses Assigner mode.
    /// </summary>
    private const MidiPortMode DawPortMode = MidiPortMode.Assigner;

    public const bool UseHandshakingDefaultValue = true;

    protected DawControlManager()
    {
      PriroraAssert.Assert(TheDawControlManager == null,
        $"{nameof(DawControlManager)}: There can be only one.");
      TheDawControlManager = this;

      // Every valid DAW port gets an entry in all four maps, so later indexer reads by a valid
      // port number find a key.
      foreach (var portNum in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Daw))
      {
        m_dawType[portNum] = DawType.Unknown;
        m_dawControlInterfaces[portNum] = null;
        m_dawActionHandlers[portNum] = new CallbackDawActionHandler(this, portNum);
        m_midiCcActionHandlers[portNum] = new CallbackMidiCcActionHandler(portNum);
      }
    }

    /// <summary>
    /// Asserts the range, then returns null if the port has no handler.
    /// </summary>
    public CallbackDawActionHandler? GetCallbackDawActionHandler(int portNum)
    {
      PriroraAssert.Assert(
        portNum >= AssignerRegularityHelper.Min(AssignerRegularity.Daw) &&
        portNum <= AssignerRegularityHelper.Max(AssignerRegularity.Daw),
        $"{nameof(DawControlManager)}: GetCallbackDawActionHandler: Port number out of range at {portNum}");
      m_dawActionHandlers.TryGetValue(portNum, out var callbackDawActionHandler);
      return callbackDawActionHandler;
    }

    public CallbackMidiCcActionHandler? GetCallbackMidiCcActionHandler(int portNum)
    {
      PriroraAssert.Assert(
        portNum >= AssignerRegularityHelper.Min(AssignerRegularity.Daw) &&
        portNum <= AssignerRegularityHelper.Max(AssignerRegularity.Daw),
        $"{nameof(DawControlManager)}: GetCallbackMidiCcActionHandler: Port number out of range at {portNum}");
      m_midiCcActionHandlers.TryGetValue(portNum, out var callbackMidiCcActionHandler);
      return callbackMidiCcActionHandler;
    }

    /// <summary>
    /// Unknown ports are logged as errors and return null. The lock pairs with the swap at the end
    /// of SetPortDawType, so callers see either the old interface or the new one.
    /// </summary>
    public IDawControlInterface? GetDawControlInterface(int portNum)
    {
      IDawControlInterface? interfaceToReturn;
      lock (m_dawControlInterfaceLock)
      {
        if (!m_dawControlInterfaces.TryGetValue(portNum, out interfaceToReturn))
        {
          s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
            0,
            "GetDawMidiInterface called with invalid portNum {0}",
            portNum);
        }
      }

      return interfaceToReturn;
    }

    public void SetPortDawType(int portNum, DawType dawType, bool useHandshaking = UseHandshakingDefaultValue)
    {
      if (!IsValidPortNumber(portNum))
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
          0,
          "SetPortDawType passed invalid portNum {0}",
          portNum);
        return;
      }

      // Set under the type lock, so only a call that really changes the stored type rebuilds the
      // interface.
      var doProcessing = false;

      var isMasterPort = GetIsMasterPort(portNum);


      // Type changes are applied one at a time, so the interface always ends up matching the
      // stored type.
      lock (m_portDawTypeChangeLock)
      {
        lock (m_dawTypeLock)
        {
          if (m_dawType[portNum] != dawType)
          {
            doProcessing = true;
            m_dawType[portNum] = dawType;
          }
        }

        // When the type is unchanged the method returns before building anything, so
        // useHandshaking has no effect here. SetUseHandshakingForDawPort changes it on the
        // existing interface.
        if (!doProcessing)
        {
          s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose,
            0,
            "SetPortDawType DAW control port {0} already set to {1} {2}.",
            portNum,
            dawType.ToDescription(),
            isMasterPort ? "Master" : "Extender");
          return;
        }

        IDawControlInterface? newDawConrolInterface;
        // HUI-based, MCU-based and MidiCcApp types get an interface. Unknown gives none on
        // purpose. Any other type also gives none, with an error trace and an assert.
        if (dawType.IsHuiProtocolBased())
        {
          newDawConrolInterface = new HuiInterface(isMasterPort, useHandshaking);
        }
        else if (dawType.IsMcuProtocolBased())
        {
          newDawConrolInterface = new McuInterface(isMasterPort, dawType, useHandshaking);
        }
        else if (dawType == DawType.MidiCcApp)
        {
          newDawConrolInterface = new MidiCcInterface();
        }
        else if (dawType == DawType.Unknown)
        {
          newDawConrolInterface = null;
        }
        else
        {
          newDawConrolInterface = null;
          s_trace.TraceEvent(
            System.Diagnostics.TraceEventType.Error,
            0,
            $@"Cannot create an {nameof(IDawControlInterface)} for the protocol ""{dawType}""");
          PriroraAssert.Assert(false, $@"An {nameof(IDawControlInterface)} cannot be created for {dawType}");
        }

        // With no interface, the port is reset rather than configured.
        if (newDawConrolInterface == null)
        {
          if (!TryResetPort(portNum, DawPortMode))
          {
            s_trace.TraceEvent(
              System.Diagnostics.TraceEventType.Error, 0, $"Could not reset the {nameof(MidiPortMode)} of port number {portNum}");
          }
        }
        else
        {
          // Handlers are installed before the port is configured. When both handlers exist, the
          // port is configured with the DAW protocol handler.
          newDawConrolInterface.DawProtocolHandler?.InstallCallbackDawActionHandler(GetCallbackDawActionHandler(portNum));
          newDawConrolInterface.MidiCcProtocolHandler?.InstallCallbackMidiCcActionHandler(GetCallbackMidiCcActionHandler(portNum));

          if (newDawConrolInterface.DawProtocolHandler != null)
          {
            if (!TryConfigurePort(portNum, DawPortMode, newDawConrolInterface.DawProtocolHandler))
            {
              PriroraAssert.Assert(false, $"Failed to set IP MIDI port to {DawPortMode}");
            }
          }
          else if (newDawConrolInterface.MidiCcProtocolHandler != null)
          {
            if (!TryConfigurePort(portNum, DawPortMode, newDawConrolInterface.MidiCcProtocolHandler))
            {
              PriroraAssert.Assert(false, $"Failed to set IP MIDI port to {DawPortMode}");
            }
          }

          // Handshaking starts only for interfaces that have a connection manager.
          newDawConrolInterface.DawControlProtocolConnectionManager?.StartConnectionHandshaking();
        }

        // The old interface is disposed, when it is disposable, and replaced under the interface
        // lock. The outer change lock keeps two type changes on the port from interleaving.
        lock (m_dawControlInterfaceLock)
        {
          (m_dawControlInterfaces[portNum] as IDisposable)?.Dispose();
          m_dawControlInterfaces[portNum] = newDawConrolInterface;
        }
      }

      // Reached only when the type actually changed.
      s_trace.TraceEvent(
        System.Diagnostics.TraceEventType.Information,
        0,
        "SetPortDawType set {0} to {1} {2}.",
        portNum,
        dawType.ToDescription(),
        isMasterPort ? "Master" : "Extender");
    }

    /// <summary>
    /// Invalid ports are logged and ignored. Only interfaces with a connection manager are
    /// affected.
    /// </summary>
    public void SetUseHandshakingForDawPort(int portNum, bool useHandshaking)
    {
      if (!IsValidPortNumber(portNum))
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error,
          0,
          "SetUseHandshakingForDawPort passed invalid portNum {0}",
          portNum);
        return;
      }

      IDawControlInterface? dawControlInterface;
      lock (m_dawControlInterfaceLock)
      {
        // The indexer is safe because the port was validated and the constructor added every valid
        // port.
        dawControlInterface = m_dawControlInterfaces[portNum];
      }

      // Note that Midi Controllers do not have a connection manager
      if (dawControlInterface?.DawControlProtocolConnectionManager != null)
      {
        dawControlInterface.DawControlProtocolConnectionManager.ShouldProcessHandshakeMessages = useHandshaking;
      }
    }

    public abstract bool GetIsMasterPort(int portNum);

    /// <summary>
    /// An explicit behaviour overrides the interface's own. Otherwise the DAW protocol handler
    /// chooses per message, and a port with no interface or handler uses the enum's default value.
    /// </summary>
    public void SendMessage(int portNum,
      int portChannel,
      DawControlMessage dawControlMessage,
      DawControlValue value,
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
        IDawControlInterface? dawControlInterface;
        lock (m_dawControlInterfaceLock)
        {
          dawControlInterface = m_dawControlInterfaces[portNum];
        }

        portBehaviour =
          dawControlInterface?.DawProtocolHandler?.GetOutgoingMessagePortBehaviour(dawControlMessage)
          ?? default; // Use Default OutgoingMessagePortBehaviour
      }

      var allPortsOnDaw = GetAllPortsOnSameDawAsPort(portNum);
      IReadOnlyList<int> portNumbers;
      switch (portBehaviour)
      {
        case OutgoingMessagePortBehaviour.StraightThrough:
          portNumbers = new[] { portNum };
          break;
        case OutgoingMessagePortBehaviour.SendOnFirstPort:
          // Uses the first port of the list returned by the subclass for this DAW.
          portNumbers = new[] { allPortsOnDaw[0] };
          break;
        case OutgoingMessagePortBehaviour.SendOnAllPorts:
          portNumbers = allPortsOnDaw;
          break;
        default:
          // An unsupported behaviour sends nothing, so tallyExpected stays false.
          portNumbers = Array.Empty<int>();
          s_trace.TraceEvent(
            System.Diagnostics.TraceEventType.Error,
            $"{nameof(SendMessage)} got unsupported port behaviour {portBehaviour}");
          break;
      }

      SendMessageToInterfaces(portNumbers, portChannel, dawControlMessage, value, out tallyExpected);
    }

    /// <summary>
    /// Sends nothing when the port has no interface or the interface has no MIDI CC handler.
    /// </summary>
    public void SendMessage(int portNum, int portChannel, int midiCcNumber, int value)
    {
      var dawControlInterface = GetDawControlInterface(portNum);

      dawControlInterface?.MidiCcProtocolHandler?.SendMidiCcMessage(
        portChannel, midiCcNumber, value);
    }

    public void SendProgramChangeMessage(int portNum, int portChannel, int bank, int subBank, int programChange)
    {
      var dawControlInterface = GetDawControlInterface(portNum);

      dawControlInterface?.MidiCcProtocolHandler?.SendProgramChangeMessage(
        portChannel, bank, subBank, programChange);
    }

    /// <summary>
    /// Merges tallies across ports. One true makes the result true. Otherwise any unknown (null)
    /// makes it null, and otherwise it stays false. Ports reporting false then null give null; null
    /// then true gives true; true then null stays true, because the null branch needs the result to
    /// still be false. An empty list, or ports without an interface, give false.
    /// </summary>
    private void SendMessageToInterfaces(
      IReadOnlyList<int> portNumbers,
      int portChannel,
      DawControlMessage dawControlMessage,
      DawControlValue value,
      out bool? tallyExpected)
    {
      tallyExpected = false;
      foreach (var portNum in portNumbers)
      {
        var curDawControlInterface = GetDawControlInterface(portNum);
        if (curDawControlInterface != null)
        {
          // Checking the level first skips building the interpolated string when verbose tracing
          // is off.
          if (s_trace.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Verbose))
          {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose,
              $@"{nameof(SendMessageToInterfaces)}: sending out message {dawControlMessage} on port {portNum} channel {portChannel} with value {value}");
          }

          bool? messageExpectsTally = null;

          if (curDawControlInterface.DawProtocolHandler != null)
          {
            curDawControlInterface.DawProtocolHandler.SendMessageToDaw(portChannel, dawControlMessage, value,
              out messageExpectsTally);

            if (messageExpectsTally == true)
            {
              tallyExpected = true;
            }
            else if (!messageExpectsTally.HasValue && tallyExpected == false)
            {
              tallyExpected = null;
            }
          }
          else
          {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, $"{nameof(SendMessageToInterfaces)} called on interface with no {nameof(DawProtocolHandler)}");
            continue;
          }
        }
      }
    }

    /// <summary>
    /// Plain Dictionary indexer, so a port number without an entry throws KeyNotFoundException.
    /// </summary>
    public DawType GetDawPortType(int portNum)
    {
      lock (m_dawTypeLock)
      {
        return m_dawType[portNum];
      }
    }

    protected abstract bool TryResetPort(int portNum, MidiPortMode mode);

    protected abstract bool TryConfigurePort(int portNum, MidiPortMode newMode, IMidiInterface midiInterface);

    public abstract IReadOnlyList<int> GetAllPortsOnSameDawAsPort(int portNum);

    /// <summary>
    /// Both ends of the range are inclusive.
    /// </summary>
    protected static bool IsValidPortNumber(int portNumber) =>
      portNumber >= AssignerRegularityHelper.Min(AssignerRegularity.Daw) &&
      portNumber <= AssignerRegularityHelper.Max(AssignerRegularity.Daw);

    private readonly Dictionary<int, CallbackDawActionHandler> m_dawActionHandlers = new Dictionary<int, CallbackDawActionHandler>();
    private readonly Dictionary<int, CallbackMidiCcActionHandler> m_midiCcActionHandlers = new Dictionary<int, CallbackMidiCcActionHandler>();
    /// <summary>
    /// Entries hold null when a port has no interface, which is the case for Unknown.
    /// </summary>
    private readonly Dictionary<int, IDawControlInterface?> m_dawControlInterfaces = new Dictionary<int, IDawControlInterface?>();
    private readonly object m_dawControlInterfaceLock = new object();
    private readonly object m_portDawTypeChangeLock = new object();
    private readonly Dictionary<int, DawType> m_dawType = new Dictionary<int, DawType>();
    private readonly object m_dawTypeLock = new object();
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DawControlManager", System.Diagnostics.SourceLevels.Information);
  }
}
