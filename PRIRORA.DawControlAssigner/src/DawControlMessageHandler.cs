/*
 * Ties one DAW control message to the port and channel that DawPortChanMapping derives from a
 * regularity and regular. The constructor registers HandleDawInput with the manager's callback
 * handler for that port, so matching incoming values raise InputReceived. SendMessage passes
 * values to the manager together with the stored outgoing behaviour. The manager must exist before
 * construction.
 */
#nullable enable

using System;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner
{
  public class DawControlMessageHandler
  {
    public DawControlMessageHandler(
      DawControlMessage dawControlMessage,
      AssignerRegularity regularity,
      int regular,
      OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
      IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
    {
      m_dawControlMessage = dawControlMessage;
      // Null lets the manager ask the port's interface for the behaviour on each send.
      m_outgoingMessagePortBehaviour = outgoingMessagePortBehaviour;
      m_portNum = DawPortChanMapping.GetPortNum(regularity, regular);
      m_portChannel = DawPortChanMapping.GetPortChannel(regularity, regular);
      DawControlManager.TheDawControlManager.GetCallbackDawActionHandler(m_portNum).RegisterCallback(
        dawControlMessage, m_portChannel, HandleDawInput, incomingMessagePortBehaviour);
    }

    public event EventHandler<DawInputEventArgs>? InputReceived;

    public void SendMessage(DawControlValue value, out bool? tallyExpected)
    {
      DawControlManager.TheDawControlManager.SendMessage(m_portNum, m_portChannel, m_dawControlMessage, value,
        out tallyExpected, m_outgoingMessagePortBehaviour);
    }

    private void OnInputReceived(DawControlValue value)
    {
      InputReceived?.Invoke(this, new DawInputEventArgs(m_dawControlMessage, value));
    }

    private void HandleDawInput(DawControlValue newValue)
    {
      OnInputReceived(newValue);
    }

    private readonly DawControlMessage m_dawControlMessage;
    private readonly OutgoingMessagePortBehaviour? m_outgoingMessagePortBehaviour;
    private readonly int m_portNum;
    private readonly int m_portChannel;
  }
}
