/*
 * Wraps a device communication object in a serial connection that opens and configures the port,
 * sends whole messages and reads exact byte counts with optional timeouts. Open applies line
 * settings, flow control, baud rate, timeouts, latency, the received-data event and a purge, in
 * that order, and closes on the first failure. Reads go through WaitForBytes and then ReadBytes.
 * WaitForBytes sleeps on a received-data event, shared by every connection with the same
 * identifier, until enough bytes are queued, and ReadBytes then pulls them. A read lock and a
 * write lock keep reads, writes, opening and closing apart. Byte counters feed Show and an
 * optional periodic console report.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SerialFramework;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ValdaRio
{
    /// <summary>
    /// Subclasses supply the device object and call the protected read methods; sending, opening
    /// and closing are public, and Send and Open may be overridden.
    /// </summary>
    public abstract class PriroraConnection : IDisposable
    {
        private const uint FlushBufferLength = 256;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PriroraConnection", SourceLevels.Warning);
        /// <summary>
        /// Flush writes this buffer, which nothing writes to, so it stays all zeros.
        /// </summary>
        private static readonly byte[] s_flushBuffer = new byte[FlushBufferLength];
        private static readonly PriroraDeviceCommunication.LineControl s_defaultDeviceDataCharacteristics = new PriroraDeviceCommunication.LineControl(PriroraDeviceCommunication.StopBits.One, PriroraDeviceCommunication.Parity.None, PriroraDeviceCommunication.WordLength.Eight);
        /// <summary>
        /// Open uses this only when SetDefaultDeviceFlowControl left no override.
        /// </summary>
        private static readonly PriroraDeviceCommunication.FlowControl s_defaultDeviceFlowControl = new PriroraDeviceCommunication.FlowControl(PriroraDeviceCommunication.FlowControlType.None, /* Xon Char: */ 0x11, /* Xoff Char: */ 0x13);
        private static readonly object s_dataEventsBySerialLock = new object();
        /// <summary>
        /// Maps a device identifier to its received-data event, guarded by
        /// s_dataEventsBySerialLock. Entries are never removed, so a later connection to the same
        /// identifier reuses the same event.
        /// </summary>
        private static readonly Dictionary<string, IReceivedDataEvent> s_dataEventsBySerial = new Dictionary<string, IReceivedDataEvent>();
        private ILogsCommunications m_communicationLogger;

        private PriroraDeviceCommunication.FlowControl m_defaultDeviceFlowControl;
        /// <summary>
        /// Each nullable override means "use the matching constant" when null; Open and Show both
        /// resolve it with ??.
        /// </summary>
        private uint? m_defaultBaudRate;
        private const uint DefaultBaudRate = 115200;
        private uint? m_defaultReadTimeoutMs;
        private uint? m_defaultWriteTimeoutMs;
        private const uint DefaultReadTimeoutMs = 4000;
        private const uint DefaultWriteTimeoutMs = 4000;
        /// <summary>
        /// Serves both as the longest single wait in WaitForBytes and as the
        /// milliseconds-per-second factor in SetLogBytesPerInterval.
        /// </summary>
        private const int WaitForBytesSleepIntervalMs = 1000;
        private const byte DefaultLatencyMs = 2;
        /// <summary>
        /// A timeout of zero means WaitForBytes waits with no deadline.
        /// </summary>
        public const int InfiniteTimeOut = 0;

        /// <summary>
        /// Open and Close take m_readLock and then m_writeLock. Keeping that order wherever both
        /// are held stops two threads from each holding one lock and waiting for the other.
        /// </summary>
        private readonly object m_readLock = new object();
        private readonly object m_writeLock = new object();

        private long m_totalBytesSent = 0;
        private long m_totalBytesReceived = 0;
        /// <summary>
        /// The timer callback zeroes the interval counters after each console report, while the
        /// totals keep growing.
        /// </summary>
        private long m_bytesSentPerInterval = 0;
        private long m_bytesReceivedPerInterval = 0;
        private readonly IReceivedDataEvent m_receivedDataEvent;
        private readonly System.Threading.Timer m_bytePerIntervalLogFunction;
        /// <summary>
        /// Stopwatch timestamp of the last time WaitForBytes saw the queued byte count change; Show
        /// reports the time since then.
        /// </summary>
        private long m_timestampOfLastDataAvailable = 0;
        private int m_waitForDataLoopCount = 0;
        /// <summary>
        /// Each flag latches the first time its fill level is seen and is never cleared, so each
        /// message is traced at most once per connection.
        /// </summary>
        private bool m_observedRxBufferAt50Percent = false;
        private bool m_observedRxBufferAt75Percent = false;
        private bool m_observedRxBufferAt100Percent = false;
        private long m_maxObservedRxBufferSize = 0;

        public PriroraDeviceCommunication DeviceCommunication { get; }

        /// <summary>
        /// Runs on a timer thread. It prints the bytes moved since the last report, then zeroes
        /// both counters so the next report covers only the next interval.
        /// </summary>
        private void LogBytesPerIntervalCallback(object e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("PriroraConnection.LogBytesPerIntervalCallback");
                Console.WriteLine($"{DeviceCommunication.Identifier} Sent to device : {m_bytesSentPerInterval} Bytes, \tRead from device: {m_bytesReceivedPerInterval} Bytes");
                m_bytesSentPerInterval = 0;
                m_bytesReceivedPerInterval = 0;
            }
            catch (Exception)
            {
                // Swallow Exception
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// The event comes from the shared map. Reset clears any signal left by an earlier
        /// connection to the same identifier, so the first wait is not woken early. The timer
        /// starts disabled, with infinite due time and period.
        /// </summary>
        protected PriroraConnection(PriroraDeviceCommunication deviceCommunication)
        {
            PriroraAssert.Assert(deviceCommunication != null, "PriroraConnection was provided with an invalid deviceCommunication");
            DeviceCommunication = deviceCommunication;
            m_receivedDataEvent = GetOrCreateReceivedDataEventForSerial(deviceCommunication.Identifier);
            m_receivedDataEvent.Reset();
            m_bytePerIntervalLogFunction = new System.Threading.Timer(LogBytesPerIntervalCallback, null, System.Threading.Timeout.InfiniteTimeSpan, System.Threading.Timeout.InfiniteTimeSpan);
            // The logger is made in Open, so none exists yet here.
            m_communicationLogger?.InitialiseCommsLogger();
        }

        /// <summary>
        /// A positive value reports at once and then every interval; 5 seconds gives a period of 5
        /// × 1000 = 5000 ms. Zero or a negative value fires one report immediately and then stops,
        /// because a period of -1 turns off repetition.
        /// </summary>
        public void SetLogBytesPerInterval(int intervalSeconds)
        {
            if (intervalSeconds > 0)
            {
                m_bytesSentPerInterval = 0;
                m_bytesReceivedPerInterval = 0;
                m_bytePerIntervalLogFunction.Change(0, intervalSeconds * WaitForBytesSleepIntervalMs);
            }
            else
            {
                m_bytePerIntervalLogFunction.Change(0, -1);
            }
        }


        /// <summary>
        /// These setters only store values, which reach the device on the next Open.
        /// </summary>
        public void SetDefaultBaudRate(uint? defaultBaudRate)
        {
            m_defaultBaudRate = defaultBaudRate;
        }

        public void SetDefaultReadTimeoutMs(uint? defaultReadTimeoutMs)
        {
            m_defaultReadTimeoutMs = defaultReadTimeoutMs;
        }

        public void SetDefaultWriteTimeoutMs(uint? defaultWriteTimeoutMs)
        {
            m_defaultWriteTimeoutMs = defaultWriteTimeoutMs;
        }

        public void SetDefaultDeviceFlowControl(PriroraDeviceCommunication.FlowControl defaultDeviceFlowControl)
        {
            m_defaultDeviceFlowControl = defaultDeviceFlowControl;
        }

        public bool ConnectionOpen => DeviceCommunication.IsOpen;

        /// <summary>
        /// The static lock makes two connections created at the same moment for one identifier
        /// share a single event. A new event is asserted valid before it is stored.
        /// </summary>
        private IReceivedDataEvent GetOrCreateReceivedDataEventForSerial(string serial)
        {
            lock (s_dataEventsBySerialLock)
            {
                var existingReceivedDataEvent = s_dataEventsBySerial.TryGetValueOrDefault(serial);
                if (existingReceivedDataEvent != null)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Found existing IReceivedDataEvent for device {DeviceCommunication.Identifier}.");
                    return existingReceivedDataEvent;
                }

                var newReceivedDataEvent = DeviceCommunication.CreateDataReceivedEvent(false);
                if (newReceivedDataEvent == null || newReceivedDataEvent.SafeHandle.IsInvalid)
                {
                    PriroraAssert.Fail($"newReceivedDataEvent is null, failed to create safeHandle of type IReceivedDataEvent.");
                }

                s_dataEventsBySerial.Add(serial, newReceivedDataEvent);
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Created new IReceivedDataEvent for device {DeviceCommunication.Identifier}.");
                return newReceivedDataEvent;
            }
        }

        /// <summary>
        /// Holds both locks for the whole setup, so no read or write sees a half-configured device.
        /// Each failing step traces, calls Close and returns false; Close takes the same locks
        /// again, which the C# lock statement allows on the same thread.
        /// </summary>
        public virtual bool Open()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Open: called for device {DeviceCommunication.Identifier}");

            lock (m_readLock)
            {
                lock (m_writeLock)
                {
                    // Verbose tracing of connections also logs the raw traffic of each opening to
                    // a file of its own (a logger's thread starts only once).
                    m_communicationLogger = s_trace.Switch.ShouldTrace(TraceEventType.Verbose) ? new PriroraConnectionFileLogger() : null;
                    m_communicationLogger?.InitialiseCommsLogger();
                    if (!DeviceCommunication.OpenDevice())
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to open device {DeviceCommunication.Identifier}.");
                        Close();
                        return false;
                    }
                    if (!DeviceCommunication.SetDataCharacteristics(s_defaultDeviceDataCharacteristics))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to set device {DeviceCommunication.Identifier} data characteristics.");
                        Close();
                        return false;
                    }
                    if (!DeviceCommunication.SetFlowControl(m_defaultDeviceFlowControl ?? s_defaultDeviceFlowControl))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to set device {DeviceCommunication.Identifier} flow control.");
                        Close();
                        return false;
                    }
                    // With no override this is 115200.
                    if (!DeviceCommunication.SetBaudRate(m_defaultBaudRate ?? DefaultBaudRate))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to set device {DeviceCommunication.Identifier} Baud rate.");
                        Close();
                        return false;
                    }
                    // With no overrides, both the read and write timeouts are 4000 ms.
                    if (!DeviceCommunication.SetTimeouts(m_defaultReadTimeoutMs ?? DefaultReadTimeoutMs, m_defaultWriteTimeoutMs ?? DefaultWriteTimeoutMs))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to set device {DeviceCommunication.Identifier} timeouts.");
                        Close();
                        return false;
                    }
                    // Latency is fixed at 2 ms, and there is no setter for it.
                    if (!DeviceCommunication.SetLatencyTimer(DefaultLatencyMs))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to set device {DeviceCommunication.Identifier} latency.");
                        Close();
                        return false;
                    }
                    // This is the event that WaitForBytes waits on between its byte counts.
                    if (!DeviceCommunication.RegisterReceivedEvent(m_receivedDataEvent))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to set device {DeviceCommunication.Identifier} event notification.");
                        Close();
                        return false;
                    }
                    if (!DeviceCommunication.Purge())
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to purge device {DeviceCommunication.Identifier} buffers.");
                        Close();
                        return false;
                    }
                    // The logger's thread starts only after every step has succeeded; after a
                    // failed Open the thread exists but was never started.
                    m_communicationLogger?.DeviceConnectionOpened();
                }
            }
            return true;
        }


        /// <summary>
        /// Returns true without touching the device when it is already closed, so calling it twice
        /// or after a failed Open does nothing. Only a failing CloseDevice returns false, and in
        /// that case the logger is not told the connection closed.
        /// </summary>
        public bool Close()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Close: called for device {DeviceCommunication.Identifier}");

            lock (m_readLock)
            {
                lock (m_writeLock)
                {
                    if (ConnectionOpen)
                    {
                        if (!DeviceCommunication.CloseDevice())
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to close device {DeviceCommunication.Identifier}.");
                            return false;
                        }
                        m_communicationLogger?.DeviceConnectionClosed();
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// Sends 256 zero bytes through the normal send path under the write lock, and waits for
        /// nothing to come back.
        /// </summary>
        public bool Flush()
        {
            lock (m_writeLock)
            {
                if (!ConnectionOpen)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Cannot flush unopened device {DeviceCommunication.Identifier}.");
                    return false;
                }
                return SendBytes(s_flushBuffer, (uint)s_flushBuffer.Length);
            }
        }

        /// <summary>
        /// Checks the open state and sends under the write lock, so two concurrent sends cannot
        /// interleave their bytes.
        /// </summary>
        public bool SendMessage(TxMessage txMessage)
        {
            lock (m_writeLock)
            {
                if (!ConnectionOpen)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Cannot send a message via unopened device {DeviceCommunication.Identifier}.");
                    return false;
                }
                return SendBytes(txMessage.Buffer, (uint)txMessage.Length);
            }
        }

        protected bool ReadData(uint numBytesToRead, byte[] dataBuffer, int timeOutMilliseconds = InfiniteTimeOut)
        {
            return ReadData(numBytesToRead, dataBuffer, out _, timeOutMilliseconds);
        }

        /// <summary>
        /// ReadBytes runs only after WaitForBytes has seen at least numBytesToRead bytes queued.
        /// timedOut is true only when the deadline passed; closure, shutdown or a device error
        /// return false and leave it false.
        /// </summary>
        protected bool ReadData(uint numBytesToRead, byte[] dataBuffer, out bool timedOut, int timeOutMilliseconds = InfiniteTimeOut)
        {
            return WaitForBytes(numBytesToRead, timeOutMilliseconds, out timedOut) && ReadBytes(dataBuffer, numBytesToRead);
        }

        [SuppressMessage("ReSharper", "ExceptionNotThrown")]
        private bool SendBytes(byte[] byteArrayToSend, uint numBytesToSend)
        {
            try
            {
                var chunk = new byte[numBytesToSend];
                uint numBytesSent = 0;
                int attemptCount = 0;
                do
                {
                    uint numBytesSentThisChunk = numBytesToSend - numBytesSent;
                    s_trace.TraceEvent(TraceEventType.Verbose, "SendBytes attempt {0} to send {1} of {2} bytes", attemptCount, numBytesSentThisChunk, numBytesToSend);
                    Array.Copy(byteArrayToSend, numBytesSent, chunk, 0, numBytesSentThisChunk);

                    // Perform additional time logging to see how long it takes this function to complete in normal use case.
                    var stopWatchStart = Stopwatch.GetTimestamp();

                    if (!DeviceCommunication.SendBuffer(chunk, numBytesSentThisChunk, out uint numBytesSentActual))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"Could not send bytes to device {DeviceCommunication.Identifier} Attempt:{attemptCount}, number of bytes to send: {numBytesSentThisChunk}, number of bytes sent {numBytesSentActual}");
                        return false;
                    }

                    numBytesSent += numBytesSentActual;
                    m_totalBytesSent += numBytesSentActual;
                    m_bytesSentPerInterval += numBytesSentActual;
                    attemptCount++;

                    var timeElapsed = stopWatchStart.MillisecondsSinceTimestamp();
                    // Any pass taking over 1 ms is traced at Information level.
                    if (timeElapsed > 1.0f)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, $"Device {DeviceCommunication.Identifier} attempt {attemptCount} took {timeElapsed}ms to send {numBytesSentActual} of {numBytesToSend} bytes.");
                    }

                    // The logger is given chunk, which the next pass overwrites.
                    m_communicationLogger?.LogTransmittedBytes(chunk, numBytesSentActual);
                    // NOTE: WE ONLY RETRY UP TO 10 TIMES
                } while (numBytesSent < numBytesToSend && attemptCount <= 10);

                if (numBytesSent != numBytesToSend)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"Could not send the correct number of bytes to device {DeviceCommunication.Identifier}. Expected {numBytesToSend}. Actual {numBytesSent}.");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"SendBytes to device {DeviceCommunication.Identifier} failed with {e}");
                return false;
            }
        }

        /// <summary>
        /// Zero (no deadline) and negative inputs both give 1000 ms. Otherwise the remaining time
        /// is capped at 1000, so 300 gives 300 and 2500 gives 1000.
        /// </summary>
        private static int GetWaitForBytesThreadSleepInterval(int timeOutMilliseconds)
        {
            const int defaultWaitForBytesSleepIntervalMs = WaitForBytesSleepIntervalMs;
            if (timeOutMilliseconds == 0)
            {
                return defaultWaitForBytesSleepIntervalMs;
            }

            if (timeOutMilliseconds < 0)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"GetWaitForBytesThreadSleepInterval provided negative timeout of '{timeOutMilliseconds}'ms Defaulting to {defaultWaitForBytesSleepIntervalMs}ms");
                return defaultWaitForBytesSleepIntervalMs;
            }
            return Math.Min(defaultWaitForBytesSleepIntervalMs, timeOutMilliseconds);
        }

        /// <summary>
        /// Queries the device's queued byte count, keeps the largest count seen, and latches the
        /// 50%, 75% and full flags when the device reports a buffer size. Example with a 4096-byte
        /// buffer: 2100 bytes is about 0.51 of it and latches the 50% flag, while the full flag
        /// needs exactly 4096. When the query fails, the count is set to 0 and false is returned.
        /// </summary>
        private bool GetAndCheckNumRxBytes(out uint numBytesAvailable)
        {
            if (!DeviceCommunication.GetNumRxBytes(out numBytesAvailable))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "WaitForBytes: Failed to determine the initial available bytes.");
                numBytesAvailable = 0;
                return false;
            }

            m_maxObservedRxBufferSize = Math.Max(m_maxObservedRxBufferSize, numBytesAvailable);

            if (DeviceCommunication.MaxRxBytesBufferSize.HasValue)
            {
                // Casting to float? makes the division floating point. HasValue was checked above,
                // so GetValueOrDefault below returns the real fraction.
                var filledFraction = numBytesAvailable / (float?) DeviceCommunication.MaxRxBytesBufferSize;
                if (!m_observedRxBufferAt50Percent && filledFraction.GetValueOrDefault() > 0.5)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"RxBuffer is filled to 50 percent capacity.");
                    m_observedRxBufferAt50Percent = true;
                }
                if (!m_observedRxBufferAt75Percent && filledFraction.GetValueOrDefault() > 0.75)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"RxBuffer is filled to 75 percent capacity");
                    m_observedRxBufferAt75Percent = true;
                }
                if (!m_observedRxBufferAt100Percent && numBytesAvailable == DeviceCommunication.MaxRxBytesBufferSize.GetValueOrDefault())
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"RxBuffer is filled to maximum capacity");
                    m_observedRxBufferAt100Percent = true;
                }
            }
            return true;
        }

        private bool WaitForBytes(uint numBytesToWaitToBeAvailable, int timeOutMilliseconds)
        {
            return WaitForBytes(numBytesToWaitToBeAvailable, timeOutMilliseconds, out _);
        }

        /// <summary>
        /// Polls in a loop. Each pass checks that the device is still open and tests the deadline.
        /// If too few bytes are queued, it waits on the received-data event for the remaining time,
        /// capped at 1000 ms, and counts again. Example with a 2500 ms timeout and no data: waits
        /// of about 1000, 1000 and 500 ms, then the next pass finds 2500 ms elapsed and sets
        /// timedOut. With InfiniteTimeOut the loop ends only on enough bytes, closure, a count
        /// failure, an exception or application shutdown.
        /// </summary>
        private bool WaitForBytes(uint numBytesToWaitToBeAvailable, int timeOutMilliseconds, out bool timedOut)
        {
            timedOut = false;
            try
            {
                m_waitForDataLoopCount = 0;

                var waitForBytesStartTime = Stopwatch.GetTimestamp();
                var lastCheckedTimestamp = Stopwatch.GetTimestamp();
                if (!GetAndCheckNumRxBytes(out uint numBytesAvailable))
                {
                    return false;
                }

                var numRxBytesLoopDebug = numBytesAvailable;
                do
                {
                    // The open check takes m_readLock, so it cannot run in the middle of Open or
                    // Close.
                    lock (m_readLock)
                    {
                        if (!ConnectionOpen)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "WaitForBytes: [" + DeviceCommunication?.Identifier + "] Device was closed");
                            return false;
                        }
                    }

                    var waitForTimeMs = waitForBytesStartTime.MillisecondsSinceTimestamp();
                    var lastCheckedMs = lastCheckedTimestamp.MillisecondsSinceTimestamp();
                    lastCheckedTimestamp = Stopwatch.GetTimestamp();
                    // A gap of more than 1250 ms between passes means this thread was held up
                    // beyond the longest wait, so it is traced.
                    if (lastCheckedMs > WaitForBytesSleepIntervalMs + 250f)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"WaitForBytes: [{DeviceCommunication?.Identifier}] Last checked for data {lastCheckedMs}ms ago. Waited {m_waitForDataLoopCount} times.");
                    }

                    if (timeOutMilliseconds != InfiniteTimeOut && waitForTimeMs >= timeOutMilliseconds) // timed out..
                    {
                        timedOut = true;
                        return false;
                    }

                    if (numBytesAvailable < numBytesToWaitToBeAvailable)
                    {
                        // timeRemaining is positive here, because the deadline test above has
                        // already returned for any elapsed time at or past the timeout.
                        var timeRemaining = timeOutMilliseconds == InfiniteTimeOut ? InfiniteTimeOut : timeOutMilliseconds - waitForTimeMs;
                        var waitForBytesThreadSleepInterval = GetWaitForBytesThreadSleepInterval((int)timeRemaining);
                        // WaitOne returns early when the event is signalled, so the byte count is
                        // taken again before the full interval passes.
                        m_receivedDataEvent.WaitOne(waitForBytesThreadSleepInterval);
                        if (!GetAndCheckNumRxBytes(out numBytesAvailable))
                        {
                            return false;
                        }
                    }

                    m_waitForDataLoopCount++;
                    // m_timestampOfLastDataAvailable is stamped only when the queued count changes
                    // from what the previous pass saw.
                    if (numRxBytesLoopDebug != numBytesAvailable)
                    {
                        m_timestampOfLastDataAvailable = Stopwatch.GetTimestamp();
                        numRxBytesLoopDebug = numBytesAvailable;
                    }

                    if (numBytesAvailable >= numBytesToWaitToBeAvailable)
                    {
                        return true;
                    }
                } while (!LifetimeManagement.ApplicationIsShuttingDown);
                s_trace.TraceEvent(TraceEventType.Information, 0, "WaitForBytes: [" + DeviceCommunication?.Identifier + "] Application is shutting down.");
                return false;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"WaitForBytes failed with {e}");
                return false;
            }
        }

        /// <summary>
        /// Reads in up to 11 passes. Each pass asks the device for the bytes still missing and
        /// copies them into dataBuffer at totalNumBytesRead, with a 1 ms sleep after any short
        /// pass. Example: reading 100 bytes when 60 and then 40 arrive fills 0 to 59, then 60 to
        /// 99, and stops after two passes. dataBuffer must hold at least numBytesToRead bytes;
        /// otherwise Array.Copy throws, and the exception is traced and returns false.
        /// </summary>
        private bool ReadBytes(byte[] dataBuffer, uint numBytesToRead)
        {
            try
            {
                uint actualNumBytesRead = 0;
                uint totalNumBytesRead = 0;
                var byteArrayOut = Array.Empty<byte>();
                int attemptCount = 0;
                do
                {
                    lock (m_readLock)
                    {
                        if (DeviceCommunication.IsOpen == false)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "ReadData: Device was closed");
                            return false;
                        }
                        // Each pass asks only for the remainder, so what it returns fits after
                        // totalNumBytesRead.
                        if (!DeviceCommunication.ReadByteArray(out byteArrayOut, numBytesToRead - totalNumBytesRead, out actualNumBytesRead))
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, $"ReadData: Device {DeviceCommunication.Identifier} failed to read bytes.");
                            return false;
                        }
                    }

                    // The copy, logging and counters run outside m_readLock; only the open check
                    // and the device read are held under it.
                    Array.Copy(byteArrayOut, 0, dataBuffer, totalNumBytesRead, actualNumBytesRead);
                    m_communicationLogger?.LogReceivedBytes(byteArrayOut, actualNumBytesRead);

                    totalNumBytesRead += actualNumBytesRead;
                    m_totalBytesReceived += actualNumBytesRead;
                    m_bytesReceivedPerInterval += actualNumBytesRead;

                    if (totalNumBytesRead != numBytesToRead)
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                    attemptCount++;
                    // NOTE: WE ONLY RETRY UP TO 10 TIMES
                } while (totalNumBytesRead < numBytesToRead && attemptCount <= 10);

                if (totalNumBytesRead < numBytesToRead)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"ReadData: Timed out trying to read bytes. Read {totalNumBytesRead} of {numBytesToRead}");
                    return false;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"ReadData failed with {e}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// An overridable entry point for sending; the base version only forwards to SendMessage.
        /// </summary>
        public virtual bool Send(TxMessage txMessage)
        {
            return SendMessage(txMessage);
        }

        protected bool ReadWhenReady(byte[] dataBuffer, uint numBytesToRead, int timeOutMilliseconds)
        {
            return ReadWhenReady(dataBuffer, numBytesToRead, out _, timeOutMilliseconds);
        }

        /// <summary>
        /// Same as ReadData with the buffer given first: it waits for the bytes, then reads them.
        /// </summary>
        protected bool ReadWhenReady(byte[] dataBuffer, uint numBytesToRead, out bool timedOut, int timeOutMilliseconds)
        {
            return ReadData(numBytesToRead, dataBuffer, out timedOut, timeOutMilliseconds);
        }

        /// <summary>
        /// Prints each effective setting, using the override when one is set and the constant
        /// otherwise. It then prints the counters and the latched buffer flags, followed by the
        /// device's own details.
        /// </summary>
        public virtual void Show(string preamble)
        {
            Console.WriteLine($"{preamble}Serial Number: {DeviceCommunication.Identifier}");
            Console.WriteLine($"{preamble}Default Device Flow Control: {m_defaultDeviceFlowControl ?? s_defaultDeviceFlowControl}");
            Console.WriteLine($"{preamble}Default Baud Rate: {m_defaultBaudRate ?? DefaultBaudRate}");
            Console.WriteLine($"{preamble}Default Read Timeout: {m_defaultReadTimeoutMs ?? DefaultReadTimeoutMs}");
            Console.WriteLine($"{preamble}Default Write Timeout: {m_defaultWriteTimeoutMs ?? DefaultWriteTimeoutMs}");
            Console.WriteLine($"{preamble}Connection Open: {ConnectionOpen}");
            Console.WriteLine($"{preamble}Total bytes sent: {m_totalBytesSent}, total received: {m_totalBytesReceived}");
            Console.WriteLine($"{preamble}Waiting for data loop counter: {m_waitForDataLoopCount}");
            Console.WriteLine($"{preamble}Time since last data available: {m_timestampOfLastDataAvailable.MillisecondsSinceTimestamp()}ms");
            Console.WriteLine($"{preamble}Observed RxBuffer at 50% capacity: {m_observedRxBufferAt50Percent}");
            Console.WriteLine($"{preamble}Observed RxBuffer at 90% capacity: {m_observedRxBufferAt75Percent}");
            Console.WriteLine($"{preamble}Observed RxBuffer at maximum capacity: {m_observedRxBufferAt100Percent}");
            Console.WriteLine($"{preamble}Maximum observed RxBuffer size: {m_maxObservedRxBufferSize}");
            DeviceCommunication.Show(preamble);
        }

        /// <summary>
        /// Only the interval timer is released; the device is not closed, and the shared event
        /// stays in the static map.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                m_bytePerIntervalLogFunction?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
