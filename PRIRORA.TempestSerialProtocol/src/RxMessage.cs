/*
 * Supplies pooled receive messages whose two-byte header holds the command code and payload
 * length, and validates their trailing checksum. Allocate and Return wrap a shared pool and keep a
 * running count of messages handed out, warning when more than 16 remain out or when more come
 * back than went out.
 */
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.SerialFramework;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.TempestSerialProtocol
{
    public sealed class RxMessage : SerialFramework.RxMessage
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RxMessage");
        private static readonly MemoryPool<RxMessage> s_messages = new MemoryPool<RxMessage>(true);

        private const int CommandCodeIndex = 0;
        /// <summary>
        /// Header positions are counted after the start byte, so the code sits at 0 and the length
        /// at 1.
        /// </summary>
        private const int PayloadLengthIndex = 1;

        private static int s_allocationCount;

        private const int MsgHeaderLength = 2;
        /// <summary>
        /// Holds the largest payload a one-byte length can announce, 255, plus the checksum byte
        /// read after it.
        /// </summary>
        private const int PayloadLen = 256;

        public RxMessage() : base(MsgHeaderLength, PayloadLen, CommandCodeIndex, PayloadLengthIndex) { }

        /// <summary>
        /// The start byte is swallowed before the header is read, so the header holds only code
        /// and length.
        /// </summary>
        public override byte StartCode => TxMessage.StartCode;

        public static new RxMessage Allocate()
        {
            Interlocked.Increment(ref s_allocationCount);
            return s_messages.Get();
        }

        public static new void Return(RxMessage message)
        {
            s_messages.Free(message);
            Interlocked.Decrement(ref s_allocationCount);
            // Above 16 outstanding it warns and returns early.
            if (s_allocationCount > 16)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Possible leak of RxMessages, count now {0}. Is someone not calling RxMessage.Return?",
                    s_allocationCount);
                return;
            }
            if (s_allocationCount < 0)
                s_trace.TraceEvent(TraceEventType.Error, 0, "More RxMessages returned than have been allocated. Someone is returning messages they have not allocated.");
        }

        public bool CheckCrc()
        {
            // The checksum is the sum of the code, the length and each payload byte, compared with
            // the byte just past the payload; code 3, length 2, payload 1 and 4 gives 10, so that
            // byte must be 10.
            var crcVal = Code;
            crcVal += PayloadLength;

            for (var i = 0; i < PayloadLength; i++)
                crcVal += PayloadBuffer[i];

            return crcVal == PayloadBuffer[PayloadLength];
        }
    }
}
