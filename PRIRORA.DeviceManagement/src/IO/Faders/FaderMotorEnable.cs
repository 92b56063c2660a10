/*
 * Sends one fader's motor on/off setting to its tile. Setting Enable stores the value and queues a
 * message at once, even when the value is unchanged. Resend queues the stored value, which is
 * false before any set.
 */
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.DeviceManagement.IO.Faders
{
    /// <summary>
    /// Switches the motor of one fader on or off; every setting is sent.
    /// </summary>
    public class FaderMotorEnable : TileOutput
    {
        private bool m_enable;

        public FaderMotorEnable(PriroraDevice tile, int num) : base(tile, num)
        {
        }

        public bool Enable
        {
            get => m_enable;
            set
            {
                // Holding the output's lock across the store and the send keeps concurrent setters
                // from queuing a value other than the one stored last.
                lock (m_lockObject)
                {
                    m_enable = value;
                    Send();
                }
            }
        }

        public override void Resend()
        {
            lock (m_lockObject)
            {
                Send();
            }
        }

        private void Send()
        {
            var txMsg = TxMessage.Allocate((byte)MessageId.FaderMotorEnable);
            txMsg.AddByte((byte)m_num);
            // The payload is the fader number, then 1 for on or 0 for off.
            txMsg.AddByte((byte)(m_enable ? 1 : 0));
            txMsg.End();
            m_tile.QueueForSend(GetMessageKey((byte)MessageId.FaderMotorEnable), txMsg);
        }
    }
}
