/*
 * Defines the abstract base for one serial device link. Derived classes supply identity, open and
 * close, byte send and read, queue counts, line, flow, timeout and latency settings, and a
 * received-data event. The base adds value equality by Identifier alone, which lets the detector
 * keep devices in per-type HashSets and match each new detection result against the devices it
 * already holds. NumRxBytes and NumTxBytes wrap the abstract queue queries. Show and ToString turn
 * the identity, open state and, for an open device, the queue counts into console text.
 */
using System;

namespace PRIRORA.ValdaRio
{
    // PriroraDeviceCommunication, holds the information about a given device
    // Each device type (RTMU, BTMU etc.) will have a derived version of this class.
    public abstract class PriroraDeviceCommunication : IEquatable<PriroraDeviceCommunication>
    {
        public enum FlowControlType
        {
            None = 0,
            RtsCts,
            DtrDsr,
            XonXoff
        }

        /// <summary>
        /// Values are indexes, not counts: OneHalf is 1, not 1.5, and Two is 2.
        /// </summary>
        public enum StopBits
        {
            One = 0,
            OneHalf = 1,
            Two = 2
        }

        public enum Parity
        {
            None = 0,
            Odd,
            Even,
            Mark,
            Space
        }

        /// <summary>
        /// The numeric value is the bit count minus five, since Five starts at 0; Eight is 3.
        /// </summary>
        public enum WordLength
        {
            Five = 0,
            Six,
            Seven,
            Eight,
        }

        /// <summary>
        /// Immutable once built: all three settings are getter-only and set only in the
        /// constructor.
        /// </summary>
        public class LineControl
        {
            public LineControl(StopBits stopBits, Parity parity, WordLength wordLength)
            {
                StopBits = stopBits;
                Parity = parity;
                WordLength = wordLength;
            }
            public StopBits     StopBits    { get; }
            public Parity       Parity      { get; }
            public WordLength   WordLength  { get; }

            public override string ToString()
            {
                return $"Line Control: StopBits:{StopBits} Parity:{Parity} WordLength:{WordLength}";
            }
        }

        /// <summary>
        /// XOn and XOff are stored whatever the type, so they are carried even when FlowControlType
        /// is not XonXoff.
        /// </summary>
        public class FlowControl
        {
            #region Constructors

            public FlowControl(FlowControlType flowControlType, byte xOn, byte xOff)
            {
                FlowControlType = flowControlType;
                XOn = xOn;
                XOff = xOff;
            }
            #endregion

            #region Public properties

            public FlowControlType FlowControlType { get; }
            public byte XOn { get; }
            public byte XOff { get; }

            #endregion

            public override string ToString()
            {
                return $"Type : {FlowControlType}, xOn = {XOn}, xOff = {XOff}";
            }
        }

        #region Device Configuration
        protected int m_defaultBaudRate;

        // Description
        public abstract string      Identifier          { get; }
        public abstract string      Description         { get; }
        public abstract bool        IsOpen              { get; }

        public abstract bool        OpenDevice();
        public abstract bool        CloseDevice();


        // Baud rate.
        public abstract bool        SetBaudRate(uint baudRate);
        #endregion


        #region Device fixed differences
        /// <summary>
        /// The base returns null; derived classes with a fixed receive buffer size override this.
        /// </summary>
        public virtual uint? MaxRxBytesBufferSize => null;
        #endregion

        #region Device queue info
        // These return the number of received and unsent bytes in device buffers. 

        public uint NumRxBytes { get { GetNumRxBytes(out uint numRxBytes); return numRxBytes; } }
        /// <summary>
        /// Both properties discard the bool result of their query, so the value is whatever the
        /// derived method put in the out parameter.
        /// </summary>
        public uint NumTxBytes { get { GetNumTxBytes(out uint numTxBytes); return numTxBytes; } }
        public abstract bool GetNumRxBytes(out uint numRxBytes);
        public abstract bool GetNumTxBytes(out uint numTxBytes);
        #endregion

        #region Device reading, writing
        // Send the given bytes.
        public abstract bool    SendBuffer(byte[] buffer, uint numBytes, out uint numBytesSent);

        // Read the specified number of bytes.
        public abstract bool    ReadByteArray(out byte[] readBuffer, uint numBytesToRead, out uint numBytesRead);
        #endregion

        #region Public methods

        public abstract string GetDebugString(string preamble);

        // Clear RX buffer.
        public abstract bool    ClearIOQueue();

        // Set device parameters
        public abstract bool SetDataCharacteristics(LineControl defaultDeviceDataCharacteristics);
        public abstract bool SetFlowControl(FlowControl defaultDeviceFlowControl);
        public abstract bool SetTimeouts(uint defaultReadTimeoutMs, uint defaultWriteTimeoutMs);
        public abstract bool SetLatencyTimer(byte defaultLatencyMs);

        public abstract IReceivedDataEvent CreateDataReceivedEvent(bool initialState);
        public abstract bool RegisterReceivedEvent(IReceivedDataEvent receivedDataEvent);

        public abstract bool Purge();

        /// <summary>
        /// Equality rests on Identifier only, with no type check, so two separate objects naming
        /// the same device compare equal. HashSet&lt;PriroraDeviceCommunication&gt; and
        /// List.Contains use this overload, which is how the detector recognises a device it found
        /// on an earlier pass.
        /// </summary>
        public bool Equals(PriroraDeviceCommunication other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return (Identifier == other.Identifier);

        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Unlike the typed overload, object equality also needs the exact same runtime type.
            // Objects of two derived classes with one Identifier differ here but match through
            // Equals(PriroraDeviceCommunication).
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((PriroraDeviceCommunication) obj);
        }

        /// <summary>
        /// Hashes the same Identifier that Equals compares, keeping equal devices in one hash
        /// bucket; a null Identifier throws NullReferenceException here.
        /// </summary>
        public override int GetHashCode()
        {
            return Identifier.GetHashCode();
        }

        /// <summary>
        /// Prints to the console; the queue counts are read only while IsOpen is true, each through
        /// a fresh device query.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine(preamble + GetDebugString(""));
            Console.WriteLine(preamble + "  Identifier " + Identifier);
            Console.WriteLine(preamble + "  Description " + Description);

            Console.WriteLine($"{preamble}  IsOpen {IsOpen}");

            if (IsOpen)
            {
                Console.WriteLine($"{preamble}  NumRxBytes {NumRxBytes}");
                Console.WriteLine($"{preamble}  NumTxBytes {NumTxBytes}");
            }

        }

        public override string ToString()
        {
            return ("Identifier " + Identifier + ", Desc " + Description);
        }
        #endregion
    }
}
