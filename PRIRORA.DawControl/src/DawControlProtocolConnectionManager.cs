namespace PRIRORA.DawControl
{
    /// <summary>
    /// Answers the DAW's connection handshake for one port. With ShouldProcessHandshakeMessages
    /// off, handshake messages are ignored.
    /// </summary>
    public abstract class DawControlProtocolConnectionManager
    {
        protected DawControlProtocolConnectionManager(IDawControlInterface owner)
        {
            Owner = owner;
        }

        public bool ShouldProcessHandshakeMessages { get; set; }

        protected IDawControlInterface Owner { get; }

        /// <summary>
        /// Called once the port is configured; a protocol whose DAW opens the handshake does
        /// nothing here.
        /// </summary>
        public virtual void StartConnectionHandshaking()
        {
        }

        protected void SendToDaw(DawControlMessage msg, DawControlValue value = null)
        {
            Owner.DawProtocolHandler.SendMessageToDaw(0, msg, value, out _);
        }
    }
}
