/*
 * Builds one MCU port's protocol handler and connection manager, and passes disposal on to the
 * protocol handler.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl
{
    public class McuInterface : IDawControlInterface, IDisposable
    {
        public DawProtocolHandler DawProtocolHandler { get; }

        public DawControlProtocolConnectionManager DawControlProtocolConnectionManager { get; }

        /// <summary>
        /// Always null: MCU ports carry no MIDI CC.
        /// </summary>
        public MidiCcProtocolHandler MidiCcProtocolHandler => null;

        public McuInterface(bool isMaster, DawType dawType, bool useHandshaking)
        {
            DawProtocolHandler = new McuProtocolHandler(this, isMaster, dawType);
            // Created after the protocol handler, since the manager's constructor reads and casts
            // DawProtocolHandler. useHandshaking decides whether the manager answers handshake
            // SysEx.
            DawControlProtocolConnectionManager = new McuConnectionManager(this)
            {
                ShouldProcessHandshakeMessages = useHandshaking
            };
        }

        public void Dispose()
        {
            ((IDisposable)DawProtocolHandler).Dispose();
        }
    }
}
