// Stand-in for RJCP.IO.Ports.SerialDataReceivedEventArgs (the RJCP SerialPortStream package is not served).
using System;

namespace RJCP.IO.Ports
{
    public class SerialDataReceivedEventArgs : EventArgs
    {
        public SerialDataReceivedEventArgs(System.IO.Ports.SerialData eventType)
        {
            EventType = eventType;
        }

        public System.IO.Ports.SerialData EventType { get; }
    }
}
