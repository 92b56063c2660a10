/*
 * Forwards open, close, send, flush and read calls to a CommsDriver, and passes the stored serial
 * string as the device id on open. Whether the connection is open is read from the driver's
 * IsRunning rather than tracked here.
 */
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.SerialFramework
{
    /// <summary>
    /// Represents a connection to a serial port.
    /// </summary>
    public class Connection
    {
        protected Connection(string serial, CommsDriver commsDriver)
        {
            // Checked before assignment because every other member dereferences CommsDriver
            // without a null check.
            PriroraAssert.Assert(commsDriver != null);

            Serial = serial;
            CommsDriver = commsDriver;
        }

        public string Serial { get; }
        public CommsDriver CommsDriver { get; }

        public bool ConnectionOpen()
        {
            return CommsDriver.IsRunning;
        }

        public virtual bool Open()
        {
            return CommsDriver.Open(Serial);
        }

        public virtual void Close()
        {
            CommsDriver.Close();
        }

        public virtual bool Send(TxMessage txMessage)
        {
            return CommsDriver.SendMessage(txMessage);
        }

        public bool Flush()
        {
            return CommsDriver.Flush();
        }

        /// <summary>
        /// Called by a Protocol handler when it wants to read data.
        /// </summary>
        protected bool ReadWhenReady(byte[] dataBuffer, uint numBytesToRead, int timeOutSeconds)
        {
            // The argument order differs: this method takes the buffer first, while the driver
            // takes the byte count first.
            return CommsDriver.ReadData(numBytesToRead, dataBuffer, timeOutSeconds);
        }

        public virtual void Show(string preamble)
        {
            Console.WriteLine(@"{0}Serial Number: {1}", preamble, Serial);
            Console.WriteLine(@"{0}Connection Open: {1}", preamble, ConnectionOpen());
        }
    }
}
