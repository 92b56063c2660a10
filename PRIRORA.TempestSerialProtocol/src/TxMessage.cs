/*
 * Hands out pooled transmit buffers, either starting with the start byte, a command code and a
 * zero length byte, or filled with caller-supplied raw bytes. Every allocation must be matched by
 * Return, since a shared counter tracks buffers in use. When that count climbs high it logs
 * throttled leak warnings. The static constructor registers a diagnostics command that prints the
 * counter and the last count warned about.
 */
using System.Diagnostics;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.SerialFramework;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.TempestSerialProtocol
{
    public sealed class TxMessage : SerialFramework.TxMessage
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TxMessage", SourceLevels.Information);
        private const int WarnEveryCount = 500;
        private const int InitialWarningCount = 1000;
        private static int s_lastWarnedCount;

        public const int StartCode = 0xFF;
        private const int BufferSize = 1024;
        private static readonly MemoryPool<TxMessage> s_messages = new MemoryPool<TxMessage>(true);
        private static int s_allocationCount;

        static TxMessage()
        {
            // Runs once, before first use of the type, so the command exists as soon as any
            // message is allocated.
            AddTerminalCommands();
        }

        private static void AddTerminalCommands()
        {
            Interp rootLevel = Singleton<Interp>.Instance;

            CmdLevel level = rootLevel.FindOrAddLevel("TxMessage", "Tx Message Diagnostics");

            level.AddCmd(new Cmd("AllocateCount", "Show how many TxMessages are currently allocated.", AllocateCountCmd));
        }

        private static void AllocateCountCmd()
        {
            string output = $"{s_allocationCount} TxMessages currently allocated. Last warned count {s_lastWarnedCount} (0 means never warned).";
            System.Console.WriteLine(output);
        }

        public TxMessage() : base(BufferSize, true) { }

        public static new TxMessage Allocate(byte code)
        {
            Interlocked.Increment(ref s_allocationCount);

            int allocationCount = s_allocationCount;

            // The first warning fires at 1000, then only after 500 more: with the last warning at
            // 1000, the next comes at 1501, then 2002.
            if (allocationCount >= InitialWarningCount && allocationCount > s_lastWarnedCount + WarnEveryCount)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Possible leak of TxMessages, count now {0}. Is someone not calling TxMessage.Return?",
                    allocationCount);
                s_lastWarnedCount = allocationCount;
            }

            var message = s_messages.Get();

            // The three bytes follow the header layout start, code, length, with the length
            // starting at zero.
            message.AddByte(StartCode);
            message.AddByte(code);
            message.AddByte(0x00);
            return message;
        }

        public static new TxMessage AllocateRaw(byte[] allData)
        {
            // Raw bytes are copied as given with no header added, and this path is counted but
            // never triggers the leak warning.
            Interlocked.Increment(ref s_allocationCount);
            var message = s_messages.Get();
            for (var i = 0; i < allData.Length; i++)
                message.AddByte(allData[i]);
            return message;
        }

        public static new void Return(TxMessage message)
        {
            s_messages.Free(message);
            Interlocked.Decrement(ref s_allocationCount);
            // Unlike receive messages, returning gives no high-count warning, only a warning when
            // the count goes below zero.
            if (s_allocationCount < 0)
                s_trace.TraceEvent(TraceEventType.Error, 0, "More TxMessages returned than have been allocated. Someone is returning messages they have not allocated.");
        }
    }
}
