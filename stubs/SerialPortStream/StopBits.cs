// Stand-in for RJCP.IO.Ports.StopBits (the RJCP SerialPortStream package is not served).
namespace RJCP.IO.Ports
{
    public enum StopBits
    {
        One,
        One5,
        Two
    }
}
