/*
 * Reads and writes framed packets over a device link using pooled RxMessage and TxMessage objects.
 * Receive skips bytes until a 0xFF start byte, reads the header, then reads the payload length the
 * header gives plus one check byte, and validates with CheckCrc. On every failure the pooled
 * message goes back before returning; on success, ownership passes to the caller.
 * SendMessageWaitForReply sends a code with no payload and polls Receive until a message with the
 * same code arrives or the time runs out, discarding other messages.
 */
using System;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace PRIRORA.ValdaRio
{
    // The protocol implementation.
    public class PriroraDeviceProtocol : PriroraConnection
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PriroraDeviceProtocol", SourceLevels.Information);


        /// <summary>
        /// The Description attributes give display text for each status.
        /// </summary>
        public enum ReceiveStatus
        {
            [Description("Success")]
            Successful = 0,
            [Description("Timeout")]
            TimeOut,
            [Description("Read Error")]
            ReadError
        };

        #region Constructor

        // constructor
        public PriroraDeviceProtocol(PriroraDeviceCommunication deviceCommunication) : base(deviceCommunication)
        {
        }
        #endregion


        // Receive a packet, returning a receivestatus and, if successful, an RxMessage.
        // The calling function is responsible for disposing the RxMessage by calling RxMessage.Return.
        public ReceiveStatus Receive(int timeOutMilliseconds, out RxMessage rxMessage)
        {
            // Cleared first so the out value is null on every failing path, including the
            // exception path.
            rxMessage = null;
            try
            {
                byte[] startBuffer = new byte[1];

                // Look for start of packet.
                bool readTimedOut;
                // Bytes other than 0xFF are dropped. Each one-byte read gets the full timeout, so
                // a steady stream of other bytes can keep the search going longer than
                // timeOutMilliseconds.
                do
                {
                    if (!ReadWhenReady(startBuffer, 1, out readTimedOut, timeOutMilliseconds))
                    {
                        return readTimedOut ? ReceiveStatus.TimeOut : ReceiveStatus.ReadError;
                    }
                }
                while (startBuffer[0] != 0xFF);

                // Read the packet from the device.
                rxMessage = RxMessage.Allocate();
                // The 0xFF start byte stays in startBuffer, so HeaderBuffer holds only the bytes
                // after it.
                if (!ReadWhenReady(rxMessage.HeaderBuffer, rxMessage.HeaderLength, out readTimedOut, timeOutMilliseconds))
                {
                    RxMessage.Return(rxMessage);
                    rxMessage = null;
                    return readTimedOut ? ReceiveStatus.TimeOut : ReceiveStatus.ReadError;
                }

                // For example, a header giving a payload length of 4 makes this read 5 bytes into
                // PayloadBuffer.
                uint payloadLength = rxMessage.PayloadLength + 1u; // +1 for the checksum byte.
                if (!ReadWhenReady(rxMessage.PayloadBuffer, payloadLength, out readTimedOut, timeOutMilliseconds))
                {
                    RxMessage.Return(rxMessage);
                    rxMessage = null;
                    return readTimedOut ? ReceiveStatus.TimeOut : ReceiveStatus.ReadError;
                }

                // A failed check is reported as ReadError, the same as a failed read.
                if (!rxMessage.CheckCrc())
                {
                    RxMessage.Return(rxMessage);
                    rxMessage = null;
                    return ReceiveStatus.ReadError;
                }

                return ReceiveStatus.Successful;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; any allocated message is returned to the
                // pool and ReadError results.
                s_trace.TraceEvent(TraceEventType.Error, 0, "Receive: Device [" + DeviceCommunication?.Identifier + "] Exception: " + ex.Message);
                if (rxMessage != null)
                {
                    RxMessage.Return(rxMessage);
                    rxMessage = null;
                }
            }

            return ReceiveStatus.ReadError;
        }

        /// <summary>
        /// Logs timeouts and read errors and returns null for them; a non-null result must still be
        /// given back with RxMessage.Return.
        /// </summary>
        public RxMessage Receive(int timeOutMilliseconds)
        {
            ReceiveStatus receiveStatus = Receive(timeOutMilliseconds, out RxMessage rxmessage);
            switch (receiveStatus)
            {
                case ReceiveStatus.TimeOut:
                    s_trace.TraceEvent(TraceEventType.Error, 0,  "Receive: Timeout error receiving rx message for device " + DeviceCommunication.Identifier);
                    break;
                case ReceiveStatus.ReadError:
                    s_trace.TraceEvent(TraceEventType.Error, 0,  "Receive: Read error receiving rx message for device " + DeviceCommunication.Identifier);
                    break;
                case ReceiveStatus.Successful:
                    break;
                default:
                    PriroraAssert.Fail("Unknown ReceiveStatus.");
                    break;
            }

            return rxmessage;
        }

        public RxMessage SendMessageWaitForReply(byte messageCode, int timeoutMs = 3000)
        {
            TxMessage txMessage = TxMessage.Allocate(messageCode);
            txMessage.End();
            bool messageSent = Send(txMessage);
            // The TxMessage goes back to the pool right after Send, whether or not it was sent.
            TxMessage.Return(txMessage);

            if (!messageSent) { return null; }

            // TickCount is in milliseconds and wraps; in default unchecked arithmetic, the
            // subtraction below still gives the elapsed time across a wrap.
            int startTime = Environment.TickCount;

            do
            {
                // Each attempt waits up to 1000 ms. The do-while makes at least one attempt even
                // when timeoutMs is 0 or less, so the call can overrun timeoutMs by up to one
                // attempt plus one pause.
                RxMessage rxFwVersion = Receive(1000);
                if (rxFwVersion != null)
                {
                    if (rxFwVersion.Code == messageCode) { return rxFwVersion; }
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"SendMessageWaitForReply: Device [{DeviceCommunication?.Identifier}] Waiting for message code {messageCode} received message {rxFwVersion.Code}");
                    // Messages with other codes are returned to the pool and are lost to any other
                    // reader.
                    RxMessage.Return(rxFwVersion);
                }
                else
                {
                    // Pauses 500 ms after an empty or failed receive before the next attempt.
                    Thread.Sleep(500);
                }
            } while (Environment.TickCount - startTime < timeoutMs);
            s_trace.TraceEvent(TraceEventType.Error, 0, $"SendMessageWaitForReply: Device [{DeviceCommunication?.Identifier}] Waiting for message code {messageCode} timed out after {Environment.TickCount - startTime}ms");
            // Null here means no matching reply in time; a failed send returns null earlier.
            return null;
        }
    }
}
