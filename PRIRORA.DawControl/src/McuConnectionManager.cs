using System.Linq;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// The MCU handshake: the unit announces itself with its serial number and a challenge (also
    /// when the DAW asks with a device query), confirms a host reply that names its serial number
    /// (an error otherwise), and answers the version request.
    /// </summary>
    public class McuConnectionManager : DawControlProtocolConnectionManager
    {
        private const byte DeviceQuery = 0x00;
        private const byte HostConnectionReply = 0x02;
        private const byte VersionRequest = 0x13;

        private readonly McuProtocolHandler m_protocolHandler;

        public McuConnectionManager(McuInterface owner) : base(owner)
        {
            m_protocolHandler = (McuProtocolHandler)owner.DawProtocolHandler;
        }

        public override void StartConnectionHandshaking()
        {
            if (ShouldProcessHandshakeMessages)
            {
                SendToDaw(DawControlMessage.ConnectionQuery);
            }
        }

        /// <summary>
        /// payload is the message id and its bytes.
        /// </summary>
        public void ProcessSysEx(byte[] payload)
        {
            if (!ShouldProcessHandshakeMessages)
            {
                return;
            }

            switch (payload[0])
            {
                case DeviceQuery:
                    SendToDaw(DawControlMessage.ConnectionQuery);
                    break;
                case HostConnectionReply:
                    var serialNumber = McuSysExUtils.GetSerialNumber(m_protocolHandler.PortIndex);
                    var serialNumberMatches = payload.Skip(1).Take(McuSysExUtils.SerialNumberLength).SequenceEqual(serialNumber);
                    SendToDaw(serialNumberMatches ? DawControlMessage.QueryResponseOk : DawControlMessage.QueryResponseError);
                    break;
                case VersionRequest:
                    SendToDaw(DawControlMessage.FirmwareVersionReply);
                    break;
            }
        }
    }
}
