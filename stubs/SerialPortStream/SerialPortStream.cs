// Stand-in for RJCP.IO.Ports.SerialPortStream (the RJCP SerialPortStream package is not served).
// Only the members PRIRORA.Communication.ComPort calls, handing on to System.IO.Ports.SerialPort.
// Like the original, a closed stream reports CanRead but not CanWrite, and empty queues.
// System.IO.Ports has no DTR/DSR handshake: Handshake.Dtr raises DTR with no handshake.
using System;
using System.Linq;

namespace RJCP.IO.Ports
{
    /// <summary>
    /// Wraps one System.IO.Ports.SerialPort made with the object. Settings, timeouts, buffer sizes,
    /// reads and writes pass straight through to it. Parity is converted by a cast between enums
    /// declared in the same order, and StopBits and Handshake are converted by switches. Both port
    /// events are raised again with this object as sender, and port descriptions are always empty
    /// strings.
    /// </summary>
    public class SerialPortStream : IDisposable
    {
        private readonly System.IO.Ports.SerialPort m_port = new System.IO.Ports.SerialPort();
        private Handshake m_handshake;
        private bool m_disposed;

        public SerialPortStream()
        {
            m_port.ErrorReceived += (sender, e) => ErrorReceived?.Invoke(this, new SerialErrorReceivedEventArgs(e.EventType));
            m_port.DataReceived += (sender, e) => DataReceived?.Invoke(this, new SerialDataReceivedEventArgs(e.EventType));
        }

        public SerialPortStream(string port, int baud, int data, Parity parity, StopBits stopbits)
            : this()
        {
            PortName = port;
            BaudRate = baud;
            DataBits = data;
            Parity = parity;
            StopBits = stopbits;
        }

        public event EventHandler<SerialErrorReceivedEventArgs> ErrorReceived;
        public event EventHandler<SerialDataReceivedEventArgs> DataReceived;

        public static PortDescription[] GetPortDescriptions()
        {
            return System.IO.Ports.SerialPort.GetPortNames().Select(port => new PortDescription(port, string.Empty)).ToArray();
        }

        public string Version => typeof(SerialPortStream).Assembly.GetName().Version.ToString();

        public string PortName
        {
            get => m_port.PortName;
            set => m_port.PortName = value;
        }

        public int BaudRate
        {
            get => m_port.BaudRate;
            set => m_port.BaudRate = value;
        }

        public int DataBits
        {
            get => m_port.DataBits;
            set => m_port.DataBits = value;
        }

        public Parity Parity
        {
            get => (Parity)m_port.Parity;
            set => m_port.Parity = (System.IO.Ports.Parity)value;
        }

        public StopBits StopBits
        {
            get => m_port.StopBits switch
            {
                System.IO.Ports.StopBits.OnePointFive => StopBits.One5,
                System.IO.Ports.StopBits.Two => StopBits.Two,
                _ => StopBits.One
            };
            set => m_port.StopBits = value switch
            {
                StopBits.One5 => System.IO.Ports.StopBits.OnePointFive,
                StopBits.Two => System.IO.Ports.StopBits.Two,
                _ => System.IO.Ports.StopBits.One
            };
        }

        public Handshake Handshake
        {
            get => m_handshake;
            set
            {
                m_handshake = value;
                m_port.Handshake = value switch
                {
                    Handshake.XOn => System.IO.Ports.Handshake.XOnXOff,
                    Handshake.Rts => System.IO.Ports.Handshake.RequestToSend,
                    _ => System.IO.Ports.Handshake.None
                };
                m_port.DtrEnable = value == Handshake.Dtr;
            }
        }

        public int ReadTimeout
        {
            get => m_port.ReadTimeout;
            set => m_port.ReadTimeout = value;
        }

        public int WriteTimeout
        {
            get => m_port.WriteTimeout;
            set => m_port.WriteTimeout = value;
        }

        public int ReadBufferSize => m_port.ReadBufferSize;
        public int WriteBufferSize => m_port.WriteBufferSize;
        public bool IsOpen => m_port.IsOpen;
        public bool CanRead => !m_disposed;
        public bool CanWrite => !m_disposed && m_port.IsOpen;
        public int BytesToRead => m_port.IsOpen ? m_port.BytesToRead : 0;
        public int BytesToWrite => m_port.IsOpen ? m_port.BytesToWrite : 0;

        public void Open()
        {
            m_port.Open();
        }

        public void Close()
        {
            m_port.Close();
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return m_port.Read(buffer, offset, count);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            m_port.Write(buffer, offset, count);
        }

        public void Flush()
        {
            if (m_port.IsOpen)
            {
                m_port.BaseStream.Flush();
            }
        }

        public void DiscardInBuffer()
        {
            if (m_port.IsOpen)
            {
                m_port.DiscardInBuffer();
            }
        }

        public void DiscardOutBuffer()
        {
            if (m_port.IsOpen)
            {
                m_port.DiscardOutBuffer();
            }
        }

        public void Dispose()
        {
            m_disposed = true;
            m_port.Dispose();
        }
    }
}
