// Stand-in for RJCP.IO.Ports.PortDescription (the RJCP SerialPortStream package is not served).
namespace RJCP.IO.Ports
{
    public class PortDescription
    {
        public PortDescription(string port, string description)
        {
            Port = port;
            Description = description;
        }

        public string Port { get; }
        public string Description { get; }
    }
}
