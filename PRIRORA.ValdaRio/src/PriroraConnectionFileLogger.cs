/*
 * Records the raw bytes a connection sends and receives in a text file, one line per transfer with
 * a Stopwatch timestamp, a direction and hex bytes. The connection's I/O threads enqueue copies
 * onto a concurrent queue, and one background thread drains the queue every 100 ms. Calls must
 * come in order: InitialiseCommsLogger once to build the thread, DeviceConnectionOpened once to
 * start it, and DeviceConnectionClosed to end its loop, after which it writes a closing line and
 * closes the file.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ValdaRio
{
    public class PriroraConnectionFileLogger : ILogsCommunications
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PriroraConnectionFileLogger", SourceLevels.Information);

        private class DbgSentMessage
        {
            public readonly bool m_isTransmission;
            public readonly long m_timestamp;
            public readonly byte[] m_data;

            /// <summary>
            /// Copies only the first numBytesWritten bytes, so the entry no longer depends on the
            /// caller's buffer, which the connection reuses for later transfers.
            /// </summary>
            public DbgSentMessage(byte[] data, int numBytesWritten, bool isSent)
            {
                m_timestamp = Stopwatch.GetTimestamp();
                m_isTransmission = isSent;
                m_data = new byte[numBytesWritten];
                Buffer.BlockCopy(data, 0, m_data, 0, numBytesWritten);
            }

            public override string ToString()
            {
                var isSentStr = m_isTransmission ? "Sent" : "Read";
                // The timestamp is raw Stopwatch ticks; BitConverter gives hyphen-separated hex,
                // such as 0A-FF for two bytes.
                return $"{m_timestamp}: {isSentStr} | {BitConverter.ToString(m_data)}{Environment.NewLine}";
            }
        }

        private Thread m_logQueueToFileThread;
        private ConcurrentQueue<DbgSentMessage> m_sentQueue = new ConcurrentQueue<DbgSentMessage>();
        /// <summary>
        /// The name is fixed when the logger is constructed, from the current time as a UTC file
        /// time.
        /// </summary>
        private readonly string m_logFilename = $"PriroraConnection_{DateTime.Now.ToFileTimeUtc()}.txt";
        private bool m_connectionOpen = false;

        public void InitialiseCommsLogger()
        {
            // Asserts against a second call, because each logger owns exactly one thread; the
            // thread is built here and started by DeviceConnectionOpened.
            PriroraAssert.Assert(m_logQueueToFileThread == null, "Trying to create multiple communication log to file threads");
            m_logQueueToFileThread = new Thread(LogToFileThread)
            {
                IsBackground = true,
                Name = "PriroraConnection Log Message Thread"
            };
            ThreadManager.Add(m_logQueueToFileThread);
        }

        public void DeviceConnectionOpened()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Device Opened. Starting logging");
            m_connectionOpen = true;
            // Thread.Start throws if it is called a second time, so each logger supports one
            // opening; Open creates a fresh logger every time.
            m_logQueueToFileThread.Start();
        }

        public void DeviceConnectionClosed()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Device Closed. Finishing logging");
            // Clearing the flag lets LogToFileThread leave its loop after its current sleep.
            m_connectionOpen = false;
        }

        public void LogTransmittedBytes(byte[] bytes, uint numBytesWritten)
        {
            m_sentQueue.Enqueue(new DbgSentMessage(bytes, (int) numBytesWritten, true));
        }

        public void LogReceivedBytes(byte[] bytes, uint numBytesReceived)
        {
            m_sentQueue.Enqueue(new DbgSentMessage(bytes, (int) numBytesReceived, false));
        }

        /// <summary>
        /// Loops on the open flag rather than on the queue, so it keeps polling every 100 ms while
        /// the connection is open. As a background thread it does not keep the process alive.
        /// Leaving the using block flushes and closes the file after the closing line.
        /// </summary>
        private void LogToFileThread()
        {
            ThreadManager.Add((string)null);
            var path = Path.Combine(TalbeVik.SystemFilePaths.CurrentLogFileDir, m_logFilename);
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Logging to {path}");
            using (var sw = new StreamWriter(path))
            {
                while (m_connectionOpen && !LifetimeManagement.ApplicationIsShuttingDown)
                {
                    while (m_sentQueue.TryDequeue(out var sentMessage))
                    {
                        sw.Write(sentMessage);
                    }
                    Thread.Sleep(100);
                }

                sw.Write("Connection was closed");
            }
        }
    }
}
