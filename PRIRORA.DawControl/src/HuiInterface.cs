/*
 * Bundles the HUI protocol handler and the HUI connection manager behind IDawControlInterface.
 * Both are handed this instance in their constructors, so each can reach the other through it.
 * Disposal is forwarded only to the connection manager, and only when it implements IDisposable.
 */
using System;


namespace PRIRORA.DawControl
{
    public class HuiInterface : IDawControlInterface, IDisposable
    {
        /// <summary>Gets the DawProtocolHandler that implements the protocol handling for HUI.</summary>
        public DawProtocolHandler DawProtocolHandler { get; }

        /// <summary>Gets the DawControlProtocolConnectionManager that implements the Control connection management for HUI.</summary>
        public DawControlProtocolConnectionManager DawControlProtocolConnectionManager { get; }

        public MidiCcProtocolHandler MidiCcProtocolHandler { get; }

        public HuiInterface(bool isMaster, bool useHandshaking)
        {
            DawProtocolHandler = new HuiProtocolHandler(this, isMaster);
            DawControlProtocolConnectionManager = new HuiConnectionManager(this)
            {
                ShouldProcessHandshakeMessages = useHandshaking
            };
            // No MIDI CC handler exists for HUI, and the property has no setter, so it stays null
            // for the lifetime of the object.
            MidiCcProtocolHandler = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the connection manager is released here; the protocol handler is left as is.
            if (disposing)
            {
                (DawControlProtocolConnectionManager as IDisposable)?.Dispose();
            }
        }
    }
}
