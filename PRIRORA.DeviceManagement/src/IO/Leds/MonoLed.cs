/*
 * Drives a single-colour tile LED with three kinds of display message: a state value, a main
 * brightness and an alternate brightness. Every send hook inherited from the base class leads into
 * one method. That method works out all three values from the current state and sends only those
 * that differ from the last ones sent, unless a send is forced. Brightness messages go out only
 * when the LED supports variable brightness.
 */
using System;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.IO.Leds
{
    public class MonoLed : TileLed
    {
        private const byte MaxTileBrightness = 255;
        private const float BacklightBrightnessPercentage = 0.0f; // Mono Leds have no backlight, so no point in sending values
        private const double DimLedBrightnessFraction = 0.2; 
        private const byte DisplayMessageType = 19;
        private const byte SetMonoLedValueCmd = 1;
        private const byte SetMonoLedMainBrightnessCmd = 2;
        private const byte SetMonoLedAltBrightnessCmd = 3;
        /// <summary>
        /// Works out to 0, so a backlit LED with variable brightness is sent zero main and
        /// alternate brightness.
        /// </summary>
        private static readonly byte s_tileBacklightBrightnessValue = ConvertBrightnessPercentageToByte(BacklightBrightnessPercentage);

        /// <summary>
        /// Null until the first send, so the first comparison always differs and the value is sent.
        /// </summary>
        private byte? m_lastMainBrightnessSentToTile;
        private byte? m_lastAltBrightnessSentToTile;
        private byte? m_lastLedValueSentToTile;
        
        /// <summary>
        /// The brightness flag is fixed here and decides two things: whether brightness messages
        /// are sent at all, and how backlit mode is shown.
        /// </summary>
        public MonoLed(PriroraDevice tile, int num, bool supportsVariableBrightness)
            : base(tile, num)
        {
            SupportsVariableBrightness = supportsVariableBrightness;
        }

        /// <summary>
        /// Scales 0..100 onto 0..255 and truncates. For example, 50 gives 127.5, stored as 127, and
        /// 100 gives 255.
        /// </summary>
        private static byte ConvertBrightnessPercentageToByte(double percentage)
        {
            return (byte)(MaxTileBrightness * percentage / 100.0);
        }

        protected void SendLedValueToTile(byte ledValue)
        {
            var txMsg = TxMessage.Allocate(DisplayMessageType);
            txMsg.AddByte(SetMonoLedValueCmd);
            txMsg.AddUShort((ushort)m_num);
            txMsg.AddByte(ledValue);
            txMsg.End();
            m_tile.QueueForSend($"SetMonoLedValue{m_num}", txMsg);
        }

        protected void SendMainBrightnessToTile(byte brightness)
        {
            var txMsg = TxMessage.Allocate(DisplayMessageType);
            txMsg.AddByte(SetMonoLedMainBrightnessCmd);
            txMsg.AddUShort((ushort)m_num);
            txMsg.AddByte(brightness);
            txMsg.End();
            m_tile.QueueForSend($"SetMonoLedMainLevel{m_num}", txMsg);
        }
    
        protected void SendAltBrightnessToTile(byte brightness)
        {
            var txMsg = TxMessage.Allocate(DisplayMessageType);
            txMsg.AddByte(SetMonoLedAltBrightnessCmd);
            txMsg.AddUShort((ushort)m_num);
            txMsg.AddByte(brightness);
            txMsg.End();
            m_tile.QueueForSend($"SetMonoLedAltLevel{m_num}", txMsg);
        }

        /// <summary>
        /// Sends all three values once, forced, which also sets the last-sent caches to the current
        /// values.
        /// </summary>
        public override void Resend()
        {
            lock (m_lockObject)
            {
                SendLedStatusBacklightAndBrightness(true);
            }
        }

        #region Process Flags
        protected override void SendLedStatus(bool forceSend = false)
        {
            SendLedStatusBacklightAndBrightness(forceSend);
        }
        #endregion

        #region Process Levels
        public override bool SupportsVariableBrightness { get; }

        protected override void SendMainBrightness(bool forceSend = false)
        {
            SendLedStatusBacklightAndBrightness(forceSend);
        }

        protected override void SendAltBrightness(bool forceSend = false)
        {
            SendLedStatusBacklightAndBrightness(forceSend);
        }
        #endregion

        #region Process backlight
        protected override void SendBacklightState(bool forceSend = false)
        {
            SendLedStatusBacklightAndBrightness(forceSend);
        }
        #endregion

        /// <summary>
        /// In backlit mode the LED status is ignored. With variable brightness the state stays 1
        /// and both brightnesses are 0; without it the state value 0 is sent.
        /// </summary>
        private void SendLedStatusBacklightAndBrightness(bool forceSend)
        {
            var newMainBrightness = s_tileBacklightBrightnessValue;
            var newAltBrightness = s_tileBacklightBrightnessValue;
            byte tileLedValue = 1;

            if (!DisplayAsBacklit)
            {
                var ledStatus = LedStatus;
                newMainBrightness = ConvertBrightnessPercentageToByte(MainBrightnessPercentage);
                newAltBrightness = ConvertBrightnessPercentageToByte(AltBrightnessPercentage);
            
                // DimOn has no tile state of its own, so it is sent as On with both brightnesses
                // cut to a fifth. For example, 100% gives 255 and then 51, and 50% gives 127 and
                // then 25.
                if (ledStatus == LedStatus.DimOn)
                {
                    newMainBrightness = (byte)(newMainBrightness * DimLedBrightnessFraction);
                    newAltBrightness = (byte)(newAltBrightness * DimLedBrightnessFraction);
                    ledStatus = LedStatus.On;
                }
                tileLedValue = TileLed.GetTileLedValueFromLedStatus(ledStatus);
            }
            else if (!SupportsVariableBrightness)
            {
                tileLedValue = 0;
            }
        
            // Without variable brightness only the state value reaches the tile, so a DimOn LED of
            // this kind is sent as plain On.
            if (SupportsVariableBrightness)
            {
                var sameMainBrightness = m_lastMainBrightnessSentToTile == newMainBrightness;
                if (!sameMainBrightness || forceSend)
                {
                    m_lastMainBrightnessSentToTile = newMainBrightness;
                    SendMainBrightnessToTile(newMainBrightness);
                }

                var sameAltBrightness = m_lastAltBrightnessSentToTile == newAltBrightness;
                if (!sameAltBrightness || forceSend)
                {
                    m_lastAltBrightnessSentToTile = newAltBrightness;
                    SendAltBrightnessToTile(newAltBrightness);
                }
            }

            var sameLedValue = m_lastLedValueSentToTile == tileLedValue;
            if (!sameLedValue || forceSend)
            {
                m_lastLedValueSentToTile = tileLedValue;
                SendLedValueToTile(tileLedValue);
            }
        }

        public override string ToString()
        {
            return
                $"Monoled {m_num} State {LedStatus}, Main percentage {MainBrightnessPercentage}, Alt percentage {AltBrightnessPercentage} Backlit {DisplayAsBacklit}";
        }
    }
}
