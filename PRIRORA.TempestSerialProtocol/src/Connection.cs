using System;
using System.Diagnostics;
using PRIRORA.SerialFramework;
using PRIRORA.Severity;

namespace PRIRORA.TempestSerialProtocol
{
    public class Connection : SerialFramework.Connection
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Connection");

        public Connection(string deviceId, CommsDriver commsDriver) : base(deviceId, commsDriver) {}

        public override void Close()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Close() called for device '{0}'", Serial);
            base.Close();
        }

        /*
            Syntax of messages:
                <255><Code><Payload Length><Payload><Crc>
        */
        public RxMessage Receive(int timeOutSeconds)
        {
            // Held outside the try so the catch can still hand a half-read message back to the
            // pool.
            RxMessage message = null;

            try
            {
                // Start by swallowing any non 255 bytes
                var startByte = new byte[1];
                do
                {
                    // Each byte read here gets the full timeout, so steady non-start bytes can
                    // keep this loop going well past timeOutSeconds.
                    if (!ReadWhenReady(startByte, 1, timeOutSeconds))
                        return null;
                } while (startByte[0] != TxMessage.StartCode);

                // Get message object
                message = RxMessage.Allocate();

                // Now we have the start byte, we can read the rest of the header
                if (!ReadWhenReady(message.HeaderBuffer, message.HeaderLength, 0))
                {
                    // Every failure path has to return the message, or the allocation count climbs
                    // and the leak warning fires.
                    RxMessage.Return(message);
                    message = null;
                    return null;
                }

                // Now read the data, which needs to be one more than the length
                // as there's also a crc and that does not add to the payload length
                if (!ReadWhenReady(message.PayloadBuffer, message.PayloadLength + 1u, 0))
                {
                    RxMessage.Return(message);
                    message = null;
                    return null;
                }

                // A frame whose checksum fails is dropped in silence and the caller just sees
                // null, the same as a timeout.
                if (!message.CheckCrc())
                {
                    RxMessage.Return(message);
                    message = null;
                    return null;
                }

                return message;
            }
            catch (Exception e) // Assumes port has been closed while we were waiting within Read
            {
                // The caught exception is logged and swallowed, so callers cannot tell a closed
                // port from a timeout.
                s_trace.TraceEvent(TraceEventType.Error, 0, "Receive: Exception: " + e.Message);
                if (message != null)
                {
                    RxMessage.Return(message);
                    message = null;
                }
            }
            return null;
        }
    }
}
