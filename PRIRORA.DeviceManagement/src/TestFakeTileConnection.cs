/*
 * Stands in for a tile's serial connection. SendBuffer collects the program's bytes, TakeFrames
 * splits them into checked frames and records them, and Answer queues replies through SendToHost,
 * which signals the registered event. The program reads the replies with GetNumRxBytes and
 * ReadByteArray. One lock guards the incoming buffer, the reply queue and the recorded frames, and
 * the line-setup calls succeed without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Communication.Ftdi;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.ValdaRio;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// A device that answers as a tile of the given type, for trying tiles without hardware: it
    /// takes the frames the program writes (FF code len payload crc), keeps them in SentFrames, and
    /// answers the identification requests (is tile, tile id, init flags 0, firmware 100, hardware
    /// 1), acknowledgements and touch calibration. A fader moved to a position reports that
    /// position back, within the fader's mechanical end stops. SendToHost sends the program a
    /// frame as the tile would (a switch press, an encoder turn...).
    /// </summary>
    public class TestFakeTileConnection : PriroraDeviceCommunication
    {
        /// <summary>
        /// The description every fake tile reports.
        /// </summary>
        public const string FakeTileDescription = "PRIRORA Control I/F";
        /// <summary>
        /// Fader positions are clamped to 16 to 1008: a request for 0 reports 16, one for 2000
        /// reports 1008.
        /// </summary>
        public const ushort BottomEndStop = 16;
        public const ushort TopEndStop = 1008;

        private readonly ushort m_tileTypeId;
        private readonly object m_lock = new object();
        /// <summary>
        /// Bytes from the program that don't yet make a whole frame.
        /// </summary>
        private readonly List<byte> m_fromHost = new List<byte>();
        /// <summary>
        /// Reply bytes waiting for the program to read them.
        /// </summary>
        private readonly Queue<byte> m_toHost = new Queue<byte>();
        private readonly List<byte[]> m_sentFrames = new List<byte[]>();
        /// <summary>
        /// Null until RegisterReceivedEvent, and signalling is skipped while it is null.
        /// </summary>
        private IReceivedDataEvent m_receivedDataEvent;
        private bool m_isOpen;

        public TestFakeTileConnection(string serial, ushort tileTypeId)
        {
            Identifier = serial;
            m_tileTypeId = tileTypeId;
        }

        public override string Identifier { get; }
        public override string Description => FakeTileDescription;
        public override bool IsOpen => m_isOpen;

        /// <summary>
        /// Every frame the program has sent to this tile, in order.
        /// </summary>
        public IReadOnlyList<byte[]> SentFrames
        {
            get
            {
                lock (m_lock)
                {
                    // A copy, so the caller's list doesn't grow as frames arrive; the byte arrays
                    // inside it are shared.
                    return m_sentFrames.ToList();
                }
            }
        }

        public override bool OpenDevice()
        {
            // Opening leaves both queues as they are.
            m_isOpen = true;
            return true;
        }

        /// <summary>
        /// Closing the device is the fake tile's removal: the program's reads end.
        /// </summary>
        public override bool CloseDevice()
        {
            m_isOpen = false;
            // Wakes any reader waiting on the event, and it then finds the device closed.
            m_receivedDataEvent?.SetEvent();
            return true;
        }

        /// <summary>
        /// Line settings are accepted and ignored.
        /// </summary>
        public override bool SetBaudRate(uint baudRate) => true;
        public override bool SetDataCharacteristics(LineControl defaultDeviceDataCharacteristics) => true;
        public override bool SetFlowControl(FlowControl defaultDeviceFlowControl) => true;
        public override bool SetTimeouts(uint defaultReadTimeoutMs, uint defaultWriteTimeoutMs) => true;
        public override bool SetLatencyTimer(byte defaultLatencyMs) => true;

        public override IReceivedDataEvent CreateDataReceivedEvent(bool initialState)
        {
            return ReceivedDataEventFactory.BuildReceivedDataEvent(initialState);
        }

        public override bool RegisterReceivedEvent(IReceivedDataEvent receivedDataEvent)
        {
            m_receivedDataEvent = receivedDataEvent;
            return true;
        }

        public override bool GetNumRxBytes(out uint numRxBytes)
        {
            lock (m_lock)
            {
                // The count is filled in even after closing, but the call then returns false.
                numRxBytes = (uint)m_toHost.Count;
            }
            return m_isOpen;
        }

        public override bool GetNumTxBytes(out uint numTxBytes)
        {
            // Writes are handled at once in SendBuffer, so nothing is left waiting to go out.
            numTxBytes = 0;
            return m_isOpen;
        }

        public override bool ClearIOQueue() => Purge();

        public override bool Purge()
        {
            lock (m_lock)
            {
                // Only the replies are dropped; part-frames from the program stay in m_fromHost.
                m_toHost.Clear();
            }
            return true;
        }

        public override bool ReadByteArray(out byte[] readBuffer, uint numBytesToRead, out uint numBytesRead)
        {
            lock (m_lock)
            {
                // Reads no more than is queued: asked for 64 bytes with 6 waiting, it returns
                // those 6.
                var count = (int)Math.Min(numBytesToRead, (uint)m_toHost.Count);
                readBuffer = new byte[count];
                for (var i = 0; i < count; i++)
                {
                    readBuffer[i] = m_toHost.Dequeue();
                }
                numBytesRead = (uint)count;
            }
            return m_isOpen;
        }

        public override bool SendBuffer(byte[] buffer, uint numBytes, out uint numBytesSent)
        {
            numBytesSent = 0;
            // While closed nothing is stored and 0 bytes are reported.
            if (!m_isOpen)
            {
                return false;
            }

            lock (m_lock)
            {
                m_fromHost.AddRange(buffer.Take((int)numBytes));
                // Answer calls SendToHost, which takes m_lock again on the same thread; Monitor
                // locks allow that.
                TakeFrames();
            }
            numBytesSent = numBytes;
            return true;
        }

        public override string GetDebugString(string preamble)
        {
            return $"{preamble}Fake tile 0x{m_tileTypeId:x4}";
        }

        /// <summary>
        /// Sends the program a frame from the tile.
        /// </summary>
        public void SendToHost(byte code, params byte[] payload)
        {
            lock (m_lock)
            {
                // The checksum is code plus length plus each payload byte, kept to 8 bits; the
                // start code is not counted. Code 0x10 with payload { 1 } gives 0x10 + 1 + 1 =
                // 0x12.
                var crc = (byte)(code + payload.Length);
                m_toHost.Enqueue(TxMessage.StartCode);
                m_toHost.Enqueue(code);
                m_toHost.Enqueue((byte)payload.Length);
                foreach (var b in payload)
                {
                    m_toHost.Enqueue(b);
                    crc += b;
                }
                m_toHost.Enqueue(crc);
            }
            // Signalled after the lock is released, so a woken reader can take the lock.
            m_receivedDataEvent?.SetEvent();
        }

        private void TakeFrames()
        {
            while (true)
            {
                // Bytes before a start code can't begin a frame and are dropped; with no start
                // code at all the whole buffer goes.
                var start = m_fromHost.IndexOf(TxMessage.StartCode);
                if (start < 0)
                {
                    m_fromHost.Clear();
                    return;
                }
                m_fromHost.RemoveRange(0, start);
                // Waits for the length byte and then for the whole frame of length + 4 bytes
                // (start, code, length, payload, checksum): a length of 2 needs 6 bytes.
                if (m_fromHost.Count < 3 || m_fromHost.Count < m_fromHost[2] + 4)
                {
                    return;
                }

                var frame = m_fromHost.Take(m_fromHost[2] + 4).ToArray();
                // Sums the code, length and payload, leaving out the start code and the checksum
                // byte, and keeps the low 8 bits.
                var crc = (byte)frame.Skip(1).Take(frame.Length - 2).Sum(b => b);
                if (crc != frame[frame.Length - 1])
                {
                    // On a bad checksum only the start byte is dropped, so a start code later in
                    // the bad bytes can begin the next frame.
                    m_fromHost.RemoveAt(0);
                    continue;
                }
                m_fromHost.RemoveRange(0, frame.Length);
                m_sentFrames.Add(frame);
                // The payload is the bytes after the length byte, as many as it gives.
                Answer(frame[1], frame.Skip(3).Take(frame[2]).ToArray());
            }
        }

        private void Answer(byte code, byte[] payload)
        {
            switch (code)
            {
                case TempestMessageCodes.CODE_GET_IS_TILE:
                    SendToHost(code, 1);
                    break;
                case TempestMessageCodes.CODE_GET_TILE_ID:
                    SendToHost(code, BitConverter.GetBytes(m_tileTypeId));
                    break;
                case TempestMessageCodes.CODE_INIT_TILE:
                    // An int, so the reply carries four zero bytes.
                    SendToHost(code, BitConverter.GetBytes(0));
                    break;
                case TempestMessageCodes.CODE_GET_FIRMWARE_VERSION:
                    SendToHost(code, BitConverter.GetBytes(100u));
                    break;
                // Only a request with no payload gets a reply.
                case TempestMessageCodes.CODE_GET_HW_VERSION when payload.Length == 0:
                    SendToHost(code, BitConverter.GetBytes((ushort)1));
                    break;
                // These two are answered by echoing the request's payload.
                case TempestMessageCodes.CODE_SEND_ACK:
                case (byte)MessageId.CalibrateFaderTouchSensing:
                    SendToHost(code, payload);
                    break;
                case (byte)MessageId.FaderPosition:
                    // Payload byte 0 is sent back as it came, and bytes 1 and 2 hold the position.
                    // The clamped value goes back low byte first: 2000 becomes 1008, sent as 0xF0
                    // then 0x03. Other codes get no reply.
                    var position = Math.Max(BottomEndStop, Math.Min(TopEndStop, BitConverter.ToUInt16(payload, 1)));
                    SendToHost(TempestMessageCodes.CODE_FADER_POSITION_EVENT, payload[0], (byte)position, (byte)(position >> 8));
                    break;
            }
        }
    }
}
