/*
 * Drives one numbered mono LED output on a tile with a 16-bit word. It sends a MonoLedDisplay
 * message through the owning device's send queue whenever the word changes or a resend is
 * requested.
 */
using PRIRORA.DeviceManagement.IO;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.DeviceManagement
{
    public class MonoLedWord : TileOutput
    {
        private ushort m_word;

        //Constructor
        public MonoLedWord(PriroraDevice tile, int num) : base(tile, num)
        {
            // Starts at zero without sending, so assigning zero before any other value queues no
            // message.
            m_word = 0x0000;
        }

        //Word
        public ushort Word
        {
            get => m_word;
            // The comparison and the send both happen under the lock inherited from TileOutput, so
            // a change and its message are taken together.
            set
            {
                lock (m_lockObject)
                {
                    if (value != m_word)
                    {
                        m_word = value;
                        Send();
                    }
                }
            }
        }

        /// <summary>
        /// Sends the current word even if it has not changed.
        /// </summary>
        public override void Resend()
        {
            lock (m_lockObject)
            {
                Send();
            }
        }

        private void Send()
        {
            var txMsg = TxMessage.Allocate((byte)MessageId.MonoLedDisplay);
            txMsg.AddByte((byte)m_num);
            txMsg.AddUShort(m_word);
            txMsg.End();
            
            m_tile.QueueForSend(GetMessageKey((byte)MessageId.MonoLedDisplay), txMsg);
        }
    }
}
