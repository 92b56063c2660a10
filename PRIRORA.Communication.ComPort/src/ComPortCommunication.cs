/*
 * Wraps an RJCP SerialPortStream as a PriroraDeviceCommunication for one serial port. The port
 * starts at 115200 baud, 8 data bits, no parity, one stop bit and RTS handshaking, and the Set
 * methods can change these settings. Callers construct the object, adjust baud rate, line control,
 * flow control and timeouts as needed, then call OpenDevice before SendBuffer or ReadByteArray,
 * and finish with CloseDevice and Dispose. Writes go straight to the stream and are flushed. Reads
 * poll the buffered byte count and wake early through an auto-reset event that the stream's
 * DataReceived handler signals. Configuration failures are traced and returned as false rather
 * than thrown, apart from assertion failures and a failing Open.
 */
using PRIRORA.Communication.ComPort;
using PRIRORA.Communication.Ftdi;
using RJCP.IO.Ports;
using PRIRORA.Severity; 
using PRIRORA.ValdaRio; 
using PRIRORA.UtilsLib; 
using System; 
using System.Threading; 

namespace PRIRORA.Communication.ComPort
{ 
    /// <summary>
    /// Holds a single stream for its whole life; Identifier reads the port name from that stream,
    /// so it stays the same while baud rate and other settings change.
    /// </summary>
    public class ComPortCommunication : PriroraDeviceCommunication, IDisposable
    {
        readonly private SerialPortStream m_comPortStream;
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ComPortCommunication));
        public override string Identifier => m_comPortStream.PortName;
        public override string Description { get; }
        public override bool IsOpen => m_comPortStream.IsOpen;
        /// <summary>
        /// Set by the DataReceived handler and consumed by WaitOne in ReadByteArray; because it is
        /// auto-reset, each successful wait clears it, so one signal raised while no read is
        /// waiting wakes only the next wait.
        /// </summary>
        readonly AutoResetEvent m_dataAvailable = new AutoResetEvent(false);

        public ComPortCommunication(string comPort, string description)
        {
            Description = description;
            // The initial settings are 115200 baud, 8 data bits, no parity, one stop bit and RTS
            // handshaking; SetBaudRate, SetDataCharacteristics and SetFlowControl can replace
            // them.
            m_comPortStream = new SerialPortStream(comPort, 115200, 8, RJCP.IO.Ports.Parity.None, RJCP.IO.Ports.StopBits.One)
            {
                Handshake = Handshake.Rts
            };
            // This handler stays attached for the object's whole lifetime; handlers added later by
            // RegisterReceivedEvent run alongside it on the same event.
            m_comPortStream.DataReceived += (sender, args) => m_dataAvailable.Set();

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $" {comPort} created serial port stream. rx buffer is {m_comPortStream.ReadBufferSize}, tx buffer is {m_comPortStream.WriteBufferSize}");
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $" read Timeout {m_comPortStream.ReadTimeout}, write timeout {m_comPortStream.WriteTimeout}");

            // These assertions expect an unopened stream: readable, not yet writable, with the
            // same port name that was passed in and with both buffers empty.
            PriroraAssert.Assert(m_comPortStream.CanRead);
            PriroraAssert.Assert(!m_comPortStream.CanWrite);
            PriroraAssert.Assert(string.Equals(comPort, m_comPortStream.PortName, StringComparison.Ordinal));
            PriroraAssert.Assert(m_comPortStream.BytesToRead == 0);
            PriroraAssert.Assert(m_comPortStream.BytesToWrite == 0);
        }

        public override bool SetBaudRate(uint baudRate)
        {
            try
            {
                // The uint is cast to int; any exception from the setter is swallowed, and the
                // call then reports false with no trace.
                m_comPortStream.BaudRate = (int)baudRate;
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"Com Device {Identifier} set baud rate to {m_comPortStream.BaudRate}");
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public override bool OpenDevice()
        {
            // Open is not inside a try, so a failure to open reaches the caller as an exception
            // instead of a false return.
            m_comPortStream.Open();
            PriroraAssert.Assert(m_comPortStream.CanRead);
            PriroraAssert.Assert(m_comPortStream.CanWrite);
            PriroraAssert.Assert(m_comPortStream.IsOpen);
            // The error handler is attached only after Open succeeds and is detached again in
            // CloseDevice.
            m_comPortStream.ErrorReceived += SerialPort_ErrorReceived;

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Com Device " + Identifier + " on port " + m_comPortStream.PortName + " Opened");
            return true;
        }

        public override bool CloseDevice()
        {
            // Clean up.
            m_comPortStream.ErrorReceived -= SerialPort_ErrorReceived;
            m_comPortStream.Close();

            // After Close the stream is expected to stay readable but to be neither writable nor
            // open.
            PriroraAssert.Assert(m_comPortStream.CanRead);
            PriroraAssert.Assert(!m_comPortStream.CanWrite);
            PriroraAssert.Assert(!m_comPortStream.IsOpen);

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Com Device  " + Identifier + " on port " + m_comPortStream.PortName + " closed.");

            return true;
        }

        public override bool GetNumTxBytes(out uint numTxBytes)
        {
            // The library's int counts are cast to uint, and both count getters always report
            // true.
            numTxBytes = (uint)m_comPortStream.BytesToWrite;
            return true;
        }

        public override bool GetNumRxBytes(out uint numRxBytes)
        {
            numRxBytes = (uint)m_comPortStream.BytesToRead;
            return true;
        }

        public override bool SendBuffer(byte[] buffer, uint numBytes, out uint numBytesSent)
        {
            numBytesSent = 0;
            PriroraAssert.Assert(m_comPortStream != null, "SerialPortStream device was invalid.");

            try
            {
                PriroraAssert.Assert(m_comPortStream.CanWrite, "Serial port stream is unable to write.");
                // numBytes is cast to int. If it exceeds the buffer length, Write throws, the
                // catch returns false and numBytesSent stays 0.
                m_comPortStream.Write(buffer, 0, (int)numBytes);
                m_comPortStream.Flush();

                // numBytesSent is set only after both Write and Flush have returned, so any
                // exception leaves it at 0.
                numBytesSent = numBytes;

                return true;
            }
            catch (Exception x)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"SendBytes to device {m_comPortStream.PortName} failed with {x}");
                return false;
            } 
        }

        public override string GetDebugString(string preamble)
        {
            // The counts are read live, so repeated calls can differ as data arrives or drains.
            return $"{preamble} Com Device {m_comPortStream.PortName} has rx: {m_comPortStream.BytesToRead}, tx:{m_comPortStream.BytesToWrite}";
        }

        public override bool ClearIOQueue()
        {
            PriroraAssert.Assert(m_comPortStream != null, "SerialPortStream device was invalid.");
            // Only the outgoing buffer is discarded here; received data stays queued, which is the
            // difference from Purge.
            m_comPortStream.DiscardOutBuffer();
            return true;
        }

        private void SerialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            PriroraAssert.Assert(m_comPortStream != null, "SerialPortStream device was invalid.");
            // Errors are only traced; no state changes and the caller is not told.
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"Com Device {m_comPortStream.PortName}:Serial Port error : {e}");
        }

        public override bool ReadByteArray(out byte[] readBuffer, uint numBytesToRead, out uint numBytesRead)
        {
            // Both outputs are assigned before any waiting, so every return path leaves them
            // defined; with numBytesToRead 0 the loop is skipped and an empty read returns true.
            readBuffer = new byte[numBytesToRead];
            numBytesRead = 0;
            var tries = 0;
            // tries reaches 10 before the tenth wait, so at most nine waits of up to 100 ms run,
            // about 900 ms in all; for example, asking for 4 bytes with 2 buffered waits until
            // DataReceived fires or 100 ms pass, then checks the count again.
            while (m_comPortStream.BytesToRead < numBytesToRead)
            {
                tries++;
                if (tries == 10)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Device " + Identifier + ": Timed out waiting for data");
                    // On timeout nothing is read and numBytesRead stays 0.
                    return false;
                }
                // The timeout means a missed or already consumed signal costs at most 100 ms,
                // because the loop checks BytesToRead again whatever the wait returns.
                m_dataAvailable.WaitOne(100);
            }

            // Deep copy. It's what the other communication APIs do.
            var mangled = new byte[numBytesToRead];

            try
            {
                numBytesRead = (uint)m_comPortStream.Read(mangled, 0, (int)numBytesToRead);
                if (numBytesRead != numBytesToRead)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, $"Device {Identifier}: Didn't read required number of bytes. Read {numBytesRead}, requested {numBytesToRead}");
                }
                // Always copies numBytesToRead bytes. After a short read the tail comes from the
                // zeroed temporary array.
                Array.Copy(mangled, 0, readBuffer, 0, numBytesToRead);
                return true;
            }
            catch (Exception x)
            {
                // Reached when Read throws, so numBytesRead is still 0 and readBuffer is still all
                // zeros.
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"Device {Identifier}: SendBytes to device {m_comPortStream.PortName} failed with {x}");
                return false;
            }
        }

        /// <summary>
        /// Maps the project enum one to one onto the library's enum; an unmapped value is traced
        /// and returns false without touching the stream.
        /// </summary>
        private bool SetParity(PriroraDeviceCommunication.Parity priroraParity)
        {
            PriroraAssert.Assert(m_comPortStream != null, "SerialPortStream device was invalid.");

            switch (priroraParity)
            {
                case Parity.Even:
                    m_comPortStream.Parity = RJCP.IO.Ports.Parity.Even;
                    break;
                case Parity.Mark:
                    m_comPortStream.Parity = RJCP.IO.Ports.Parity.Mark;
                    break;
                case Parity.None:
                    m_comPortStream.Parity = RJCP.IO.Ports.Parity.None;
                    break;
                case Parity.Odd:
                    m_comPortStream.Parity = RJCP.IO.Ports.Parity.Odd;
                    break;
                case Parity.Space:
                    m_comPortStream.Parity = RJCP.IO.Ports.Parity.Space;
                    break;
                default:
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, $"Device {Identifier} unable to set unknown parity {priroraParity}.");
                    return false;
            }

            return true;
        }

        private bool SetStopBits(PriroraDeviceCommunication.StopBits stopBits)
        {
            PriroraAssert.Assert(m_comPortStream != null, "SerialPortStream device was invalid.");

            switch (stopBits)
            {
                case PriroraDeviceCommunication.StopBits.One:
                    m_comPortStream.StopBits = RJCP.IO.Ports.StopBits.One;
                    break;
                case PriroraDeviceCommunication.StopBits.OneHalf:
                    // OneHalf has no same-named library value and maps to One5.
                    m_comPortStream.StopBits = RJCP.IO.Ports.StopBits.One5;
                    break;
                case PriroraDeviceCommunication.StopBits.Two:
                    m_comPortStream.StopBits = RJCP.IO.Ports.StopBits.Two;
                    break;
                default:
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, $"Device {Identifier} unable to set unknown stop bits {stopBits}.");
                    return false;
            }

            return true;
        }

        private bool SetWordLength(PriroraDeviceCommunication.WordLength wordLength)
        {
            PriroraAssert.Assert(m_comPortStream != null, "SerialPortStream device was invalid.");

            // Word length becomes a DataBits count from 5 to 8; any other value leaves DataBits
            // unchanged and returns false.
            switch (wordLength)
            {
                case PriroraDeviceCommunication.WordLength.Five:
                    m_comPortStream.DataBits = 5;
                    break;
                case PriroraDeviceCommunication.WordLength.Six:
                    m_comPortStream.DataBits = 6;
                    break;
                case PriroraDeviceCommunication.WordLength.Seven:
                    m_comPortStream.DataBits = 7;
                    break;
                case PriroraDeviceCommunication.WordLength.Eight:
                    m_comPortStream.DataBits = 8;
                    break;
                default:
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, $"Device {Identifier} unable to set unknown wordlength {wordLength}.");
                    return false;
            }

            return true;
        }

        public override bool SetDataCharacteristics(PriroraDeviceCommunication.LineControl defaultDeviceDataCharacteristics)
        {
            PriroraAssert.Assert(m_comPortStream != null, "SerialPortStream device was invalid.");

            // The || chain short-circuits: if parity fails, stop bits and word length are not
            // attempted, and values set by earlier successful calls stay applied.
            if (!SetParity(defaultDeviceDataCharacteristics.Parity)   ||
                !SetStopBits(defaultDeviceDataCharacteristics.StopBits) ||
                !SetWordLength(defaultDeviceDataCharacteristics.WordLength))
            {
                return false;
            }

            return true;
        }

        private bool SetHandshake(PriroraDeviceCommunication.FlowControlType flowControl)
        {
            // Maps RtsCts to Rts, XonXoff to XOn and DtrDsr to Dtr, and the chosen value replaces
            // the Rts handshake set in the constructor.
            switch (flowControl)
            {
                case PriroraDeviceCommunication.FlowControlType.None:
                    m_comPortStream.Handshake = Handshake.None;
                    break;
                case PriroraDeviceCommunication.FlowControlType.RtsCts:
                    m_comPortStream.Handshake = Handshake.Rts;
                    break;
                case PriroraDeviceCommunication.FlowControlType.XonXoff:
                    m_comPortStream.Handshake = Handshake.XOn;
                    break;
                case PriroraDeviceCommunication.FlowControlType.DtrDsr:
                    m_comPortStream.Handshake = Handshake.Dtr;
                    break;
                default:
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, $"Device {Identifier} unable to set unknown handshake {flowControl}.");
                    return false;
            }

            return true;
        }

        public override bool SetFlowControl(PriroraDeviceCommunication.FlowControl defaultDeviceFlowControl)
        {
            PriroraAssert.Assert(m_comPortStream != null, "SerialPortStream device was invalid.");

            // The stream's XON and XOFF characters are never set here, so the requested characters
            // are only checked against 17 and 19, not applied.
            PriroraAssert.Assert(defaultDeviceFlowControl.XOn == 17, "SerialPortStream xOnChar is not configurable");
            PriroraAssert.Assert(defaultDeviceFlowControl.XOff == 19, "SerialPortStream xOffChar is not configurable");

            if (!SetHandshake(defaultDeviceFlowControl.FlowControlType))
            {
                 s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, $"Device {Identifier} unable to convert {defaultDeviceFlowControl.FlowControlType} to SerialPortStream flow control");
                return false;
            }

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"Set {Identifier} to use {m_comPortStream.Handshake} handshaking");

            return true;
        }


        public override bool SetTimeouts(uint defaultReadTimeoutMs, uint defaultWriteTimeoutMs)
        {
            PriroraAssert.Assert(m_comPortStream != null, "SerialPortStream device was invalid.");
            // Millisecond values are cast from uint to int and assigned with no range check here.
            m_comPortStream.ReadTimeout = (int)defaultReadTimeoutMs;
            m_comPortStream.WriteTimeout = (int)defaultWriteTimeoutMs;
          
             s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"Set {Identifier} to use {m_comPortStream.ReadTimeout}ms read timeout, {m_comPortStream.WriteTimeout}ms write timeout");
            return true;
        }

        public override bool SetLatencyTimer(byte defaultLatencyMs)
        {
            // Nothing on the port changes; the call only logs a warning and still reports true.
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Latency timer isn't supported on com port");

            return true;
        }

        public override IReceivedDataEvent CreateDataReceivedEvent(bool initialState)
        {
            // Building the event is left to the factory; RegisterReceivedEvent later ties it to
            // this port's DataReceived.
            return ReceivedDataEventFactory.BuildReceivedDataEvent(initialState);
        }

        public override bool RegisterReceivedEvent(IReceivedDataEvent receivedDataEvent)
        {
            PriroraAssert.Assert(m_comPortStream != null, "SerialPortStream device was invalid.");
            // Each call adds one more handler that sets the given event on every DataReceived.
            m_comPortStream.DataReceived += (sender, args) => { receivedDataEvent.SetEvent(); };
            return true;
        }

        public override bool Purge()
        {
            PriroraAssert.Assert(m_comPortStream != null, "SerialPortStream device was invalid.");
            // Clears received and outgoing data alike.
            m_comPortStream.DiscardInBuffer();
            m_comPortStream.DiscardOutBuffer();

            return true;
        }

        /// <summary>
        /// There is no finalizer, so only the public Dispose calls this, always with true; passing
        /// false disposes nothing.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_comPortStream.Dispose();
                m_dataAvailable.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
