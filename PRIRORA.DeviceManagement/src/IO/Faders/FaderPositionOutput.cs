/*
 * Holds and sends the target position of one motor fader. Position sends only when the value
 * changes. Resend sends only after a first position is known, so a fresh output never drives the
 * fader to 0 unasked. The getter reads 0 until a first set.
 */
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.DeviceManagement.IO.Faders
{
    /// <summary>
    /// Moves one motor fader: the physical position is sent when it changes and on Resend.
    /// </summary>
    public class FaderPositionOutput : TileOutput
    {
        /// <summary>
        /// Null means no position has been set yet; Resend tests this.
        /// </summary>
        private ushort? m_position;

        public FaderPositionOutput(PriroraDevice tile, int num) : base(tile, num)
        {
        }

        public ushort Position
        {
            get => m_position ?? 0;
            set
            {
                lock (m_lockObject)
                {
                    // Comparing with the nullable field makes the first set always count as a
                    // change, so an initial 0 is still sent.
                    if (value != m_position)
                    {
                        m_position = value;
                        Send();
                    }
                }
            }
        }

        public override void Resend()
        {
            lock (m_lockObject)
            {
                if (m_position.HasValue)
                {
                    Send();
                }
            }
        }

        private void Send()
        {
            var txMsg = TxMessage.Allocate((byte)MessageId.FaderPosition);
            txMsg.AddByte((byte)m_num);
            // Inside the lock m_position has a value here, so the getter returns the stored
            // position, not its default 0.
            txMsg.AddUShort(Position);
            txMsg.End();
            m_tile.QueueForSend(GetMessageKey((byte)MessageId.FaderPosition), txMsg);
        }
    }
}
