/*
 * Binds one DAW control message to the port and channel derived from an assigner function's
 * regularity and regular. The constructor registers HandleDawInput with that port's
 * CallbackDawActionHandler, and matching values are re-raised as InputReceived. SendMessage
 * forwards values to the manager using the same fixed port and channel. TheDawControlManager must
 * already exist when a handler is constructed.
 */
using System;
using PRIRORA.NetworkTypes;


namespace PRIRORA.DawControl.Assigner
{
    public class DawControlMessageHandler
    {
        private readonly DawControlMessage m_dawControlMessage;
        /// <summary>
        /// Null lets the manager ask the port's protocol handler which behaviour to use.
        /// </summary>
        private readonly OutgoingMessagePortBehaviour? m_outgoingMessagePortBehaviour;

        private readonly int m_portChannel;
        private readonly int m_portNum;

        /// <summary>
        /// Raised together with the message, so a subscriber that listens to several handlers can
        /// tell them apart.
        /// </summary>
        public event EventHandler<DawInputEventArgs> InputReceived;

        private void OnInputReceived(DawControlValue value)
        {
            InputReceived?.Invoke(this, new DawInputEventArgs(m_dawControlMessage, value));
        }

        public DawControlMessageHandler(DawControlMessage dawControlMessage,
            AssignerRegularity regularity, int regular,
            OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
            IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
        {
            m_dawControlMessage = dawControlMessage;
            m_outgoingMessagePortBehaviour = outgoingMessagePortBehaviour;

            // The port and channel are fixed for the handler's lifetime; the mapping is done by
            // DawPortChanMapping.
            m_portNum = DawPortChanMapping.GetPortNum(regularity, regular);
            m_portChannel = DawPortChanMapping.GetPortChannel(regularity, regular);
            // The incoming port behaviour is used only for this registration.
            DawControlManager.TheDawControlManager.GetCallbackDawActionHandler(m_portNum)
                .RegisterCallback(dawControlMessage, m_portChannel, HandleDawInput, incomingMessagePortBehaviour);
        }

        public void SendMessage(DawControlValue value, out bool? tallyExpected)
        {
            DawControlManager.TheDawControlManager.SendMessage(m_portNum, m_portChannel, m_dawControlMessage, value,
                out tallyExpected, m_outgoingMessagePortBehaviour);
        }

        private void HandleDawInput(DawControlValue newValue)
        {
            OnInputReceived(newValue);
        }
    }
}
