/*
 * Drives one meter on the tile with a single level byte. Both test fractions and dB levels are
 * clamped to 0 to 1 and scaled to a byte, and a message is queued to the tile only when that byte
 * changes. Resend repeats the last byte. One lock covers the cached level and the send, so a check
 * and its send are not interleaved with another thread's.
 */
using System;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.DeviceManagement.IO.AnalogueMeter
{
    /// <summary>
    /// A meter on the tile driven by one level byte (0 empty, 255 full), which spreads the dB
    /// range of its MeterInfo evenly; in test mode it shows the lit part of its segments.
    /// </summary>
    public class AnalogueMeter : TileMeterDriver, IDrivesSegmentedMeter
    {
        private readonly PriroraDevice m_tile;
        private readonly int m_num;
        private readonly MeterInfo m_range;
        private readonly object m_lockObject = new object();
        /// <summary>
        /// Null until the first level is set, so Resend sends nothing before then.
        /// </summary>
        private byte? m_level;

        public AnalogueMeter(PriroraDevice tile, int num, MeterInfo range)
        {
            m_tile = tile;
            m_num = num;
            m_range = range;
        }

        public int NumSegments => m_range.SegmentCount;

        public override void DisplayTestModeFraction(double fractionLit)
        {
            SetLevel(fractionLit);
        }

        public override void SendLevel(double level)
        {
            // Linear in dB. With a range of -60 to 0, a level of -15 dB gives 0.75, which becomes
            // 191.
            SetLevel((level - m_range.MinMeterdB) / (m_range.MaxMeterdB - m_range.MinMeterdB));
        }

        public override void TurnOff()
        {
            SetLevel(0);
        }

        public void Resend()
        {
            lock (m_lockObject)
            {
                if (m_level.HasValue)
                {
                    Send();
                }
            }
        }

        private void SetLevel(double fraction)
        {
            // Levels outside the range clamp to 0 or 255 before rounding.
            var level = (byte)Math.Round(255 * Math.Max(0, Math.Min(1, fraction)));
            lock (m_lockObject)
            {
                // The first call always sends, because the cached level starts null.
                if (level != m_level)
                {
                    m_level = level;
                    Send();
                }
            }
        }

        private void Send()
        {
            // The message carries the meter number and then the level byte.
            var txMsg = TxMessage.Allocate((byte)MessageId.AnalogueMeter);
            txMsg.AddByte((byte)m_num);
            txMsg.AddByte(m_level.Value);
            txMsg.End();
            m_tile.QueueForSend($"AnalogueMeter{m_num}", txMsg);
        }
    }
}
