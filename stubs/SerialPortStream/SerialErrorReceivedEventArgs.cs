// Stand-in for RJCP.IO.Ports.SerialErrorReceivedEventArgs (the RJCP SerialPortStream package is not served).
using System;

namespace RJCP.IO.Ports
{
    public class SerialErrorReceivedEventArgs : EventArgs
    {
        public SerialErrorReceivedEventArgs(System.IO.Ports.SerialError eventType)
        {
            EventType = eventType;
        }

        public System.IO.Ports.SerialError EventType { get; }

        public override string ToString()
        {
            return EventType.ToString();
        }
    }
}
