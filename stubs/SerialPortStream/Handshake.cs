// Stand-in for RJCP.IO.Ports.Handshake (the RJCP SerialPortStream package is not served).
namespace RJCP.IO.Ports
{
    public enum Handshake
    {
        None,
        XOn,
        Rts,
        Dtr
    }
}
