// Stand-in for RJCP.IO.Ports.Parity (the RJCP SerialPortStream package is not served).
namespace RJCP.IO.Ports
{
    public enum Parity
    {
        None,
        Odd,
        Even,
        Mark,
        Space
    }
}
