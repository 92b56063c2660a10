/*
 * Drives one tile over its protocol connection. Connect records the connection, serials and
 * versions; StartCommunicationThreads then runs a receiver that passes each message through
 * BlockMessageWhenLocked and HandleTileSpecificMessage, and a sender that drains the keyed queue
 * QueueForSend fills. Messages are queued only while connected. A read error on a closed
 * connection leads to HandleDisconnect, which stops both threads and tells the calibrator,
 * controls and manager. Static helpers query a tile before its threads run, and UpdateFirmware
 * pauses the threads to send firmware, then restarts them and calls Resend.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.ValdaRio;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// A connected PRIRORA device (a control tile): its connection, its inputs and outputs, and
    /// two threads, one reading the tile's messages and one sending the queued ones. Queued
    /// messages are keyed: a message queued under a key still waiting replaces the waiting one in
    /// its place, so only the latest state of each output goes out.
    /// </summary>
    public abstract class PriroraDevice
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PriroraDevice", SourceLevels.Warning);

        /// <summary>
        /// Each Receive waits at most 500 ms, so the receive loop rechecks m_threadsRunning at
        /// least that often; StopCommunicationThreads joins for 2 × 500 + 1000 = 2000 ms.
        /// </summary>
        private const int ReceiveTimeoutMs = 500;
        private const ushort FaderMoveThreshold = 2;

        /// <summary>
        /// Guards m_controls, the LED and fader lists read by lock and test mode and by
        /// calibration, and the lazy creation of the calibrator.
        /// </summary>
        protected readonly object m_controlLockObj = new object();
        protected readonly List<MonoLed> m_monoLeds = new List<MonoLed>();
        protected readonly List<RgbLed> m_rgbLeds = new List<RgbLed>();
        protected readonly List<FaderPositionOutput> m_faderPositionOutputs = new List<FaderPositionOutput>();
        protected readonly List<IO.AnalogueMeter.AnalogueMeter> m_analogueMeters = new List<IO.AnalogueMeter.AnalogueMeter>();
        protected readonly List<FaderMotorEnable> m_faderMotorEnables = new List<FaderMotorEnable>();
        protected readonly List<FaderController> m_faderControllers = new List<FaderController>();
        protected readonly List<FaderBackstopSwitchController> m_faderBackstops = new List<FaderBackstopSwitchController>();
        protected readonly List<TileInput> m_pushSwitches = new List<TileInput>();
        protected readonly List<TileInput> m_encoderTouches = new List<TileInput>();
        protected readonly List<TileInput> m_encoderDeltas = new List<TileInput>();
        protected readonly List<TileInput> m_faderTouches = new List<TileInput>();
        protected readonly List<TileInput> m_absoluteEncoders = new List<TileInput>();
        protected readonly List<TileInput> m_absoluteEncoderTouches = new List<TileInput>();
        protected readonly List<AssignerControl> m_controls = new List<AssignerControl>();

        private readonly object m_sendLock = new object();
        /// <summary>
        /// Holds one message per key. A key sits in exactly one of the two key lists while it is
        /// here, and stays in the list it was first queued in.
        /// </summary>
        private readonly Dictionary<string, TxMessage> m_waitingMessages = new Dictionary<string, TxMessage>();
        private readonly LinkedList<string> m_waitingKeys = new LinkedList<string>();
        private readonly LinkedList<string> m_waitingLowPriorityKeys = new LinkedList<string>();
        /// <summary>
        /// Auto-reset, so each Set wakes the sender once; queuing and stopping both set it.
        /// </summary>
        private readonly AutoResetEvent m_sendEvent = new AutoResetEvent(false);
        private Thread m_receiveThread;
        private Thread m_sendThread;
        /// <summary>
        /// Volatile, so loops on the two threads see a cleared flag without taking a lock.
        /// </summary>
        private volatile bool m_threadsRunning;
        private volatile bool m_connected;
        private TileInitFlags m_initFlags;
        private TileFaderCalibrator m_faderCalibrator;
        private static int s_instanceCount;

        protected PriroraDevice(int tileId, PriroraDeviceManager deviceManager, double defaultRedScalingFactor = 1.0, double defaultGreenScalingFactor = 1.0, double defaultBlueScalingFactor = 1.0)
        {
            TileId = tileId;
            // Interlocked makes concurrent constructions get distinct numbers: the first device
            // gets 1, the next 2.
            InstanceId = Interlocked.Increment(ref s_instanceCount);
            DeviceManager = deviceManager;
            RedScalingFactor = defaultRedScalingFactor;
            GreenScalingFactor = defaultGreenScalingFactor;
            BlueScalingFactor = defaultBlueScalingFactor;
        }

        /// <summary>
        /// The tile type id the tile reports; tiles of one type share it.
        /// </summary>
        public int TileId { get; }

        /// <summary>
        /// This device's own number (1 for the first device made, and so on); it stays the
        /// device's when the tile reconnects.
        /// </summary>
        public int InstanceId { get; }

        public PriroraDeviceManager DeviceManager { get; }

        public double RedScalingFactor { get; }
        public double GreenScalingFactor { get; }
        public double BlueScalingFactor { get; }

        /// <summary>
        /// The identifier (USB serial) of the current connection, or of the last one.
        /// </summary>
        public string Serial { get; private set; }

        /// <summary>
        /// The serial this device had before its latest connection; a disconnected device keeps
        /// its serial here so it is found again when the same tile comes back.
        /// </summary>
        public string PreviousSerial { get; private set; }

        public bool IsConnected => m_connected;

        public bool IsLocked { get; protected set; }

        public PriroraDeviceProtocol Connection { get; private set; }

        public uint CachedHardwareVersion { get; private set; }
        public uint CurrentSwVersion { get; private set; }
        public uint RequiredSwVersion { get; private set; }

        public bool InFaderCalibrationMode => m_faderCalibrator?.InFaderCalibrationMode ?? false;

        /// <summary>
        /// Tiles whose faders sense touch calibrate the touch sensing after the positions.
        /// </summary>
        protected virtual bool RequiresFaderTouchCalibration => false;

        public IReadOnlyList<AssignerControl> Controls
        {
            get
            {
                lock (m_controlLockObj)
                {
                    // Returns a copy, so callers enumerate without the lock while controls may
                    // still be added.
                    return m_controls.ToList();
                }
            }
        }

        public void AddControl(AssignerControl control)
        {
            lock (m_controlLockObj)
            {
                m_controls.Add(control);
            }
        }

        #region Connection

        public void SetTileInitFlags(TileInitFlags initFlags)
        {
            m_initFlags = initFlags;
        }

        public bool IsInitFlagsFaderTouchCalibrationComplete()
        {
            // True only when the FaderTouchCalibrationCompleted bit is set in the flags last
            // stored.
            return (m_initFlags & TileInitFlags.FaderTouchCalibrationCompleted) != 0;
        }

        /// <summary>
        /// Takes over an open connection to the tile and reads its versions. The threads start
        /// with StartCommunicationThreads. An earlier connection was closed when the tile went; it
        /// may be on the same device as the new one, so it is only disposed.
        /// </summary>
        public void Connect(PriroraDeviceProtocol connection)
        {
            PriroraAssert.Assert(connection != null, "PriroraDevice.Connect was given no connection");
            // The old threads must end before the connection is swapped; each thread captured its
            // own connection when it started.
            StopCommunicationThreads();
            // Passing the same connection again keeps it in use instead of disposing it.
            if (Connection != null && Connection != connection)
            {
                Connection.Dispose();
            }

            Connection = connection;
            // On the first connect PreviousSerial becomes the new identifier. Example: connect "A"
            // gives Previous "A", Serial "A"; a later connect "B" gives Previous "A", Serial "B".
            PreviousSerial = Serial ?? connection.DeviceCommunication.Identifier;
            Serial = connection.DeviceCommunication.Identifier;
            // Removes the pending entry, so PendingTileData.IsPending reports false for this
            // identifier from now on.
            PendingTileData.Release(Serial);

            CachedHardwareVersion = GetHardwareVersion(connection);
            var swVersions = GetSoftwareVersion(connection);
            // The versions are sorted by module index, so this takes the lowest module's version;
            // it is 0 when nothing was read.
            CurrentSwVersion = swVersions?.Values.FirstOrDefault() ?? 0;
            RequiredSwVersion = GetFirmwareVersions().Values.FirstOrDefault();
            // Set last: until here QueueForSend drops messages, so no output is queued before
            // versions are read.
            m_connected = true;
        }

        public bool AreCommunicationThreadsRunning()
        {
            return m_threadsRunning;
        }

        public void StartCommunicationThreads()
        {
            // Calling again while running, or before any Connect, does nothing.
            if (m_threadsRunning || Connection == null)
            {
                return;
            }

            m_threadsRunning = true;
            // TileId 0x12 names the thread "Tile 0x0012 <serial> receiver".
            m_receiveThread = new Thread(ReceiveThread) { IsBackground = true, Name = $"Tile 0x{TileId:x4} {Serial} receiver" };
            m_sendThread = new Thread(SendThread) { IsBackground = true, Name = $"Tile 0x{TileId:x4} {Serial} sender" };
            ThreadManager.Add(m_receiveThread);
            ThreadManager.Add(m_sendThread);
            m_receiveThread.Start();
            m_sendThread.Start();
        }

        private void StopCommunicationThreads()
        {
            m_threadsRunning = false;
            // Wakes the sender from its wait so it sees the cleared flag at once.
            m_sendEvent.Set();
            foreach (var thread in new[] { m_receiveThread, m_sendThread })
            {
                // A thread can't join itself; it would wait forever. Threads that have already
                // ended return from Join at once.
                if (thread != null && thread != Thread.CurrentThread)
                {
                    thread.Join(2 * ReceiveTimeoutMs + 1000);
                }
            }
        }

        /// <summary>
        /// The connection has gone (the device was removed or closed): the device stays in the
        /// manager's list, disconnected, until the same tile is detected again.
        /// </summary>
        private void HandleDisconnect()
        {
            // Only the first call acts; later calls from a closing connection return here.
            if (!m_connected)
            {
                return;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, $"Tile 0x{TileId:x4} {Serial} disconnected");
            m_connected = false;
            // Threads are only told to stop, not joined; this runs on the receive thread.
            m_threadsRunning = false;
            m_sendEvent.Set();
            // Keeps the serial so the device can be matched when the same tile returns.
            PreviousSerial = Serial;
            Connection?.Close();
            m_faderCalibrator?.HandleTileDisconnect();
            // Controls is a copy, so each handler runs without m_controlLockObj held.
            foreach (var control in Controls.OfType<IHandlesTileDisconnect>())
            {
                control.HandleTileDisconnect();
            }
            OnDisconnected();
            DeviceManager?.OnDeviceDisconnected(this);
        }

        /// <summary>
        /// The connection has gone; the device's own parts let go of what it served.
        /// </summary>
        protected virtual void OnDisconnected()
        {
        }

        private void ReceiveThread()
        {
            ThreadManager.Add();
            // The loop keeps the connection it started with, even if Connect later replaces
            // Connection.
            var connection = Connection;
            while (m_threadsRunning && !LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                var status = connection.Receive(ReceiveTimeoutMs, out RxMessage rxMessage);
                if (status == PriroraDeviceProtocol.ReceiveStatus.Successful)
                {
                    try
                    {
                        // A message blocked while locked is dropped without a warning; otherwise a
                        // false from the handler logs the warning.
                        if (!(IsLocked && BlockMessageWhenLocked(rxMessage.Code)) && !HandleTileSpecificMessage(rxMessage))
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, 0, $"Tile 0x{TileId:x4} sent a message nothing handles: {rxMessage}");
                        }
                    }
                    catch (Exception e)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"Tile 0x{TileId:x4} failed to handle {rxMessage}: {e}");
                        // Rethrowing ends this thread; the finally block still returns the
                        // message.
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            throw;
                        }
                    }
                    finally
                    {
                        // Every received message goes back to the pool, whether it was handled,
                        // failed or blocked.
                        RxMessage.Return(rxMessage);
                    }
                }
                else if (status == PriroraDeviceProtocol.ReceiveStatus.ReadError && !connection.ConnectionOpen)
                {
                    // An old thread whose connection was already replaced exits without
                    // disconnecting the new one.
                    if (connection == Connection)
                    {
                        HandleDisconnect();
                    }
                    return;
                }
            }
        }

        private void SendThread()
        {
            ThreadManager.Add();
            var connection = Connection;
            while (m_threadsRunning && !LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                // The timeout lets the loop recheck the running flag even when nothing is queued.
                m_sendEvent.WaitOne(1000);
                TxMessage message;
                // Drains the queue; a cleared flag stops it mid-drain and leaves the rest queued.
                while (m_threadsRunning && (message = TakeNextMessage()) != null)
                {
                    if (!connection.Send(message))
                    {
                        // Buffer[1] is logged as the message code.
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"Tile 0x{TileId:x4}: failed to send a message with code {message.Buffer[1]}");
                    }
                    // Returned to the pool whether or not the send succeeded.
                    TxMessage.Return(message);
                }
            }
        }

        private TxMessage TakeNextMessage()
        {
            lock (m_sendLock)
            {
                // Low-priority keys are taken only when no normal key waits. Example: with normal
                // [A] and low [L], A goes first; a B queued before L is taken also goes before L.
                var keys = m_waitingKeys.Count > 0 ? m_waitingKeys : m_waitingLowPriorityKeys;
                if (keys.Count == 0)
                {
                    return null;
                }

                var key = keys.First.Value;
                keys.RemoveFirst();
                var message = m_waitingMessages[key];
                // Removing the key from both the list and the dictionary keeps them in step for
                // the next QueueForSend.
                m_waitingMessages.Remove(key);
                return message;
            }
        }

        /// <summary>
        /// Queues a built message for the sender thread, which takes it over (and returns it to
        /// the pool). Low-priority messages go after all others. While the tile is not connected
        /// the message is dropped: Resend sends the whole state on connection.
        /// </summary>
        public void QueueForSend(string key, TxMessage message, bool isLowPriority = false)
        {
            // Checked without the lock, so a message queued during a disconnect may still wait in
            // the queue.
            if (!m_connected)
            {
                TxMessage.Return(message);
                return;
            }

            lock (m_sendLock)
            {
                // A replaced message keeps its key's place. Example: queue X(v1), Y, then X(v2),
                // and the order sent is X(v2), Y; v1 goes back to the pool.
                if (m_waitingMessages.TryGetValue(key, out var replaced))
                {
                    TxMessage.Return(replaced);
                }
                else
                {
                    (isLowPriority ? m_waitingLowPriorityKeys : m_waitingKeys).AddLast(key);
                }
                m_waitingMessages[key] = message;
            }
            // Set after the lock is released, so the sender can take the message at once.
            m_sendEvent.Set();
        }

        /// <summary>
        /// Sends the whole state of the tile's outputs again.
        /// </summary>
        public abstract void Resend();

        #endregion

        #region Messages from the tile

        /// <summary>
        /// Handles a message from the tile; true when it was handled. Derived tiles handle their
        /// own messages first and pass the rest here.
        /// </summary>
        protected virtual bool HandleTileSpecificMessage(RxMessage tileRxMessage)
        {
            switch (tileRxMessage.Code)
            {
                case (byte)MessageId.CalibrateFaderTouchSensing:
                    ((ICalibratesFaders)m_faderCalibrator)?.TouchCalibrationComplete();
                    return true;
                case (byte)MessageId.ErrorEvent:
                    // The error code is read from the payload before the derived handler sees the
                    // message.
                    var errorCode = tileRxMessage.GetUShort();
                    if (!HandleErrorCodeEvent(tileRxMessage, errorCode))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"Message from tile 0x{TileId:x4}: error code {errorCode}");
                    }
                    // Handled either way, so the receiver never adds its "nothing handles"
                    // warning.
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Handles an error the tile reports; false leaves it to the generic report.
        /// </summary>
        protected virtual bool HandleErrorCodeEvent(RxMessage tileRxMessage, ushort errorCode)
        {
            return false;
        }

        /// <summary>
        /// True for messages dropped while the tile is locked.
        /// </summary>
        protected virtual bool BlockMessageWhenLocked(byte code)
        {
            return false;
        }

        #endregion

        #region Tile identification (on a connection whose threads are not running)

        public static bool GetIsTile(PriroraDeviceProtocol connection)
        {
            // These helpers wait for the reply on the connection itself; a null reply means the
            // tile didn't answer.
            var reply = connection.SendMessageWaitForReply(TempestMessageCodes.CODE_GET_IS_TILE);
            if (reply == null)
            {
                return false;
            }

            // An empty payload counts as not a tile; otherwise any nonzero first byte does.
            var isTile = reply.PayloadLength > 0 && reply.GetByte() != 0;
            RxMessage.Return(reply);
            return isTile;
        }

        /// <summary>
        /// The tile type id, or 0 when the tile doesn't answer.
        /// </summary>
        public static int ReadTileId(PriroraDeviceProtocol connection)
        {
            var reply = connection.SendMessageWaitForReply(TempestMessageCodes.CODE_GET_TILE_ID);
            if (reply == null)
            {
                return 0;
            }

            // A reply shorter than 2 bytes gives 0, the same as no reply.
            int tileId = reply.PayloadLength >= 2 ? reply.GetUShort() : 0;
            RxMessage.Return(reply);
            return tileId;
        }

        public static bool InitTile(PriroraDeviceProtocol connection, ref TileInitFlags initFlags)
        {
            var reply = connection.SendMessageWaitForReply(TempestMessageCodes.CODE_INIT_TILE);
            if (reply == null)
            {
                // On no reply initFlags keeps its value.
                return false;
            }

            // A reply shorter than 4 bytes clears the flags but still returns true, since the tile
            // answered.
            initFlags = reply.PayloadLength >= 4 ? (TileInitFlags)reply.GetInt() : default;
            RxMessage.Return(reply);
            return true;
        }

        protected abstract SortedDictionary<byte, uint> GetSoftwareVersion(PriroraDeviceProtocol priroraDeviceConnection);
        protected abstract uint GetHardwareVersion(PriroraDeviceProtocol priroraDeviceConnection);
        protected abstract uint ToVersionNumber(string versionString);

        #endregion

        #region Tile value (the tile list)

        protected virtual TileValueEventArgs CreateTileValueEventArgs()
        {
            return new TileValueEventArgs();
        }

        protected virtual void FillTileValueEventArgs(TileValueEventArgs tvea)
        {
            // The list gets InstanceId, not the type id, so two tiles of one type stay apart.
            tvea.TileId = InstanceId;
            tvea.Serial = Serial;
        }

        public TileValueEventArgs GetTileValueEventArgs()
        {
            // Derived tiles return a larger args type here and add their fields in an override of
            // FillTileValueEventArgs.
            var tvea = CreateTileValueEventArgs();
            FillTileValueEventArgs(tvea);
            return tvea;
        }

        #endregion

        #region Settings sent to the tile

        public void SetFaderMoveThreshold()
        {
            var message = TxMessage.Allocate((byte)MessageId.FaderMoveThreshold);
            message.AddUShort(FaderMoveThreshold);
            message.End();
            // Keyed by name, so repeated calls before the sender runs queue only the latest.
            QueueForSend(nameof(MessageId.FaderMoveThreshold), message);
        }

        public void AnnounceInitComplete()
        {
            // The message has no payload.
            var message = TxMessage.Allocate((byte)MessageId.InitComplete);
            message.End();
            QueueForSend(nameof(MessageId.InitComplete), message);
        }

        /// <summary>
        /// The surface (LED) intensity as a percentage.
        /// </summary>
        public virtual void SetSurfaceIntensity(int percentage)
        {
            var message = TxMessage.Allocate((byte)MessageId.SurfaceIntensity);
            // Clamped to 0–100: 150 sends 100, −5 sends 0.
            message.AddByte((byte)Math.Max(0, Math.Min(100, percentage)));
            message.End();
            QueueForSend(nameof(MessageId.SurfaceIntensity), message);
        }

        public virtual void SetScreenIntensity(ushort intensity)
        {
            var message = TxMessage.Allocate((byte)MessageId.ScreenIntensity);
            message.AddUShort(intensity);
            message.End();
            QueueForSend(nameof(MessageId.ScreenIntensity), message);
        }

        /// <summary>
        /// A locked tile ignores the messages BlockMessageWhenLocked names and darkens its LEDs.
        /// </summary>
        public void SetLockMode(bool locked)
        {
            // Set before the LEDs change; the receive thread reads it without a lock.
            IsLocked = locked;
            lock (m_controlLockObj)
            {
                foreach (var led in m_monoLeds.Cast<TileLed>().Concat(m_rgbLeds))
                {
                    led.SetLockMode(locked);
                }
            }
        }

        public void SetTestMode(bool inTestMode)
        {
            lock (m_controlLockObj)
            {
                foreach (var led in m_monoLeds.Cast<TileLed>().Concat(m_rgbLeds))
                {
                    led.SetTestMode(inTestMode);
                }
            }
        }

        #endregion

        #region Fader calibration

        public void CalibrateFaders(FaderTouchSensitivityMode faderTouchSensitivityMode, double faderTouchReleaseDelayMs = 0, bool longInitialPause = false)
        {
            lock (m_controlLockObj)
            {
                // Created once under the lock; calibration itself then runs outside it.
                m_faderCalibrator ??= new TileFaderCalibrator(this, m_faderControllers, RequiresFaderTouchCalibration, StoreFaderCalibration);
            }
            m_faderCalibrator.CalibrateFaders(faderTouchSensitivityMode, faderTouchReleaseDelayMs, longInitialPause);
        }

        /// <summary>
        /// Applies calibration saved for this tile's serial; false when a fader has none.
        /// </summary>
        public bool ApplyExistingFaderCalibration(List<FaderCalibrationConfiguration> faderCalibration)
        {
            lock (m_controlLockObj)
            {
                // Each fader index from 0 needs a config with that Index; the first with a
                // matching Index is used.
                for (var i = 0; i < m_faderControllers.Count; i++)
                {
                    var config = faderCalibration.FirstOrDefault(c => c.Index == i);
                    if (config == null)
                    {
                        // Faders before the missing index keep their new calibration. Example: 3
                        // faders with configs 0 and 2 set fader 0, then return false at 1.
                        return false;
                    }
                    m_faderControllers[i].SetCalibration(config.MinPhysicalPositionToUse, config.MaxPhysicalPositionToUse);
                }
            }
            return true;
        }

        /// <summary>
        /// Given to the calibrator as its store callback: it writes each fader's min and max by
        /// index, then saves all tile configurations.
        /// </summary>
        private static void StoreFaderCalibration(string tileSerial, List<FaderController> faderControllers)
        {
            var tile = TileConfigurationData.GetOrCreateTileConfigFromSerial(tileSerial);
            for (var i = 0; i < faderControllers.Count; i++)
            {
                var config = tile.GetFaderCalibrationConfiguration(i);
                config.MinPhysicalPositionToUse = faderControllers[i].MinPhysicalPosition;
                config.MaxPhysicalPositionToUse = faderControllers[i].MaxPhysicalPosition;
            }
            TileConfigurationData.Save();
        }

        #endregion

        #region Firmware

        public abstract string FirmwareUpdateName { get; }
        protected abstract string FirmwareVersionSearchKey { get; }
        protected abstract bool ModuleIndexIsMainModule(byte moduleIndex);
        protected abstract byte[] GetFirmwareDataFromFirmwareFile(byte[] firmwareData);
        protected abstract SortedDictionary<byte, uint> GetFirmwareVersions();
        protected abstract bool PrepareTileForFirmwareUpdate(PriroraDeviceProtocol priroraDeviceConnection, byte moduleIndex);
        protected abstract void TransmitFirmwareDataToDevice(PriroraDeviceProtocol priroraDeviceConnection, byte[] firmwareData);

        public bool IsFirmwareBeingUpdated { get; private set; }

        /// <summary>
        /// The module indexes that have a firmware file: files "name.index.bin" in the
        /// TileFirmware folder.
        /// </summary>
        protected IEnumerable<byte> FirmwareModuleIndexes
        {
            get
            {
                var folder = Path.Combine(SystemFilePaths.BaseDir, "TileFirmware");
                if (!Directory.Exists(folder))
                {
                    return Enumerable.Empty<byte>();
                }

                // Example: with name "Fw", "Fw.3.bin" gives "Fw.3", then "3", then 3. "Fw.x.bin"
                // and "Fw.300.bin" fail byte parsing and are skipped. The list is sorted
                // ascending.
                return Directory.GetFiles(folder, FirmwareUpdateName + ".*.bin")
                    .Select(file => Path.GetFileNameWithoutExtension(file).Substring(FirmwareUpdateName.Length + 1))
                    .Where(index => byte.TryParse(index, out _)).Select(byte.Parse).OrderBy(index => index).ToList();
            }
        }

        protected bool TryGetTileFirmwareFilename(byte moduleIndex, out string filename)
        {
            // The path is set even when the file doesn't exist.
            filename = Path.Combine(SystemFilePaths.BaseDir, "TileFirmware", $"{FirmwareUpdateName}.{moduleIndex}.bin");
            return File.Exists(filename);
        }

        /// <summary>
        /// The version written after the search key in a firmware file, 0 when there is none.
        /// </summary>
        protected uint ReadRequiredVersion(string filename)
        {
            var data = File.ReadAllBytes(filename);
            var key = StrToByteArray(FirmwareVersionSearchKey);
            var offset = Locate(data, key);
            if (offset < 0)
            {
                return 0;
            }

            var start = offset + key.Length;
            var end = start;
            // Only digits and dots are taken, plus one space directly after the key. Example: "KEY
            // 1.2.3" followed by a zero byte yields " 1.2.3", trimmed to "1.2.3".
            while (end < data.Length && (char.IsDigit((char)data[end]) || data[end] == '.' || (end == start && data[end] == ' ')))
            {
                end++;
            }
            return ToVersionNumber(Encoding.ASCII.GetString(data, start, end - start).Trim());
        }

        protected bool IsValidModuleIndex(byte moduleIndex)
        {
            // Lists the folder again on each call.
            return FirmwareModuleIndexes.Contains(moduleIndex);
        }

        /// <summary>
        /// Sends each module's firmware file whose version differs from the tile's, with the
        /// tile's threads stopped, then reconnects the tile's traffic. True when all went; false
        /// when there is no firmware file.
        /// </summary>
        public bool UpdateFirmware()
        {
            if (!m_connected)
            {
                return false;
            }
            if (!FirmwareModuleIndexes.Any())
            {
                Console.WriteLine($"No firmware file {FirmwareUpdateName}.<module>.bin found in {Path.Combine(SystemFilePaths.BaseDir, "TileFirmware")}");
                return false;
            }

            // The threads are stopped so the version query and the transfer have the connection to
            // themselves.
            IsFirmwareBeingUpdated = true;
            StopCommunicationThreads();
            try
            {
                // With no versions read, every module is treated as out of date and sent.
                var current = GetSoftwareVersion(Connection) ?? new SortedDictionary<byte, uint>();
                foreach (var required in GetFirmwareVersions())
                {
                    // A module already at the required version is skipped.
                    if (current.TryGetValue(required.Key, out var version) && version == required.Value)
                    {
                        continue;
                    }

                    if (!TryGetTileFirmwareFilename(required.Key, out var filename) || !PrepareTileForFirmwareUpdate(Connection, required.Key))
                    {
                        // A missing file or a failed preparation stops at once; modules already
                        // sent stay sent, and finally still restarts traffic.
                        return false;
                    }
                    // The file's bytes pass through GetFirmwareDataFromFirmwareFile before they
                    // are transmitted.
                    TransmitFirmwareDataToDevice(Connection, GetFirmwareDataFromFirmwareFile(File.ReadAllBytes(filename)));
                }
                return true;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Firmware update of tile 0x{TileId:x4} {Serial} failed: {e.Message}");
                return false;
            }
            finally
            {
                IsFirmwareBeingUpdated = false;
                // This runs on success and on failure alike; Stop cleared the running flag, so the
                // threads start again.
                StartCommunicationThreads();
                // Outputs changed during the update were not sent, so the whole state goes out
                // again.
                Resend();
            }
        }

        /// <summary>
        /// The index of the first occurrence of pattern in data, or -1.
        /// </summary>
        public static int Locate(byte[] data, byte[] pattern)
        {
            // The bound keeps data[i + j] in range. Example: data [1,2,3,2,3] with pattern [2,3]
            // returns 1.
            for (var i = 0; i + pattern.Length <= data.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        public static byte[] StrToByteArray(string text)
        {
            // Encoding.ASCII replaces any non-ASCII character with '?'.
            return Encoding.ASCII.GetBytes(text);
        }

        #endregion

        public override string ToString()
        {
            // For example "Tile 0x0012 serial S1 connected".
            return $"Tile 0x{TileId:x4} serial {Serial} {(IsConnected ? "connected" : "disconnected")}";
        }
    }
}
