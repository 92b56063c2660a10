using System;
using PRIRORA.MidiUtilsLib;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// One DAW port's protocol: decodes what the DAW sends into DawControlMessages handed to the
    /// installed action handler, and encodes the surface's messages into MIDI for the port.
    /// </summary>
    public abstract class DawProtocolHandler : IMidiInterface
    {
        private IDawActionHandler m_dawActionHandler;

        protected DawProtocolHandler(bool isMaster)
        {
            IsMaster = isMaster;
        }

        /// <summary>
        /// Channel strips per port.
        /// </summary>
        public static int NumPortChannels => 8;

        public MidiHandler MidiHandler { get; set; }

        /// <summary>
        /// True for the first port of a DAW, the one that has the transport and timecode.
        /// </summary>
        public bool IsMaster { get; }

        /// <summary>
        /// Raised once the handler is installed, so callbacks can be registered with it.
        /// </summary>
        public event EventHandler DawActionHandlerInstalled;

        public void InstallCallbackDawActionHandler(CallbackDawActionHandler handler)
        {
            m_dawActionHandler = handler;
            DawActionHandlerInstalled?.Invoke(this, EventArgs.Empty);
        }

        public void RegisterCallback(DawControlMessage msg, int portChan, ValueCallback valueCallback, IncomingMessagePortBehaviour? incomingMessagePortBehaviour)
        {
            m_dawActionHandler?.RegisterCallback(msg, portChan, valueCallback, incomingMessagePortBehaviour);
        }

        /// <summary>
        /// Hands a decoded message to the action handler; does nothing before one is installed.
        /// </summary>
        public void InvokeActionHandler(DawControlMessage msg, int portChan, DawControlValue value)
        {
            m_dawActionHandler?.ExecuteAction(msg, portChan, value, GetIncomingMessagePortBehaviour(msg));
        }

        /// <summary>
        /// A V-Pot LED ring value: the low six bits are the ring pattern (knob message), bit 0x40
        /// the lamp under the ring (LED message).
        /// </summary>
        public void UpdateVPotLeds(int portChan, byte value, DawControlMessage knobMsg, DawControlMessage ledMsg)
        {
            InvokeActionHandler(knobMsg, portChan, new IntDawControlValue(value & 0x3F));
            InvokeActionHandler(ledMsg, portChan, (value & 0x40) != 0 ? LedDawControlValue.LedOn : LedDawControlValue.LedOff);
        }

        public abstract OutgoingMessagePortBehaviour GetOutgoingMessagePortBehaviour(DawControlMessage msg);

        public virtual IncomingMessagePortBehaviour GetIncomingMessagePortBehaviour(DawControlMessage msg)
        {
            return IncomingMessagePortBehaviour.StraightThrough;
        }

        /// <summary>
        /// Sends a message to the DAW on this port; tallyExpected says whether the DAW will answer
        /// with the new state (null: can't tell, also when the message can't be built).
        /// </summary>
        public void SendMessageToDaw(int portChan, DawControlMessage msg, DawControlValue value, out bool? tallyExpected)
        {
            var midiSequence = BuildMidiSequence(portChan, msg, value, out tallyExpected);
            MidiHandler?.TxMidiSequence(midiSequence);
        }

        protected abstract MidiSequence BuildMidiSequence(int portChan, DawControlMessage msg, DawControlValue value, out bool? tallyExpected);

        public virtual void ReceiveNoteOn(int channel, int note, int velocity)
        {
        }

        public virtual void ReceiveNoteOff(int channel, int note, int velocity)
        {
        }

        public virtual void ReceiveAfterTouch(int channel, int note, int pressure)
        {
        }

        public virtual void ReceiveController(int channel, int controller, int value)
        {
        }

        public virtual void ReceiveChannelPressure(int channel, int value)
        {
        }

        public virtual void ReceivePitchWheel(int channel, int controller, int value)
        {
        }

        public virtual void ReceiveQuarterFrame(byte[] data)
        {
        }

        public virtual void ReceiveRetransmit(byte[] data)
        {
        }

        public virtual void ReceiveRealtimeSystemExclusive(byte[] data)
        {
        }

        public virtual void ReceivePriroraSystemExclusive(byte[] data)
        {
        }

        public virtual void ReceiveDawSystemExclusive(byte[] data)
        {
        }
    }
}
