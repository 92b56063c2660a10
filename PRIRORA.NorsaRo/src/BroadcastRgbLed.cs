/*
 * Sends state changes for one numbered LED on a tile as serial protocol messages by overriding
 * three send hooks of RgbLed. Each hook allocates a TxMessage of its own type and writes the LED
 * number as a ushort. It then writes either a single byte value or a colour packed by GetBitValue,
 * ends the message and queues it on the tile under a key that GetMessageKey derives from the same
 * message type.
 */
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

namespace PRIRORA.NorsaRo
{
    public class BroadcastRgbLed : RgbLed
    {
        /// <summary>
        /// Message type codes passed to Allocate; each send method also passes its code to
        /// GetMessageKey.
        /// </summary>
        private const byte SetUsbLedColourMessage = 59;
        private const byte SetUsbLedRgbBacklightMessage = 57;
        private const byte SetUsbRgbLedColourMessage = 56;

        public BroadcastRgbLed(PriroraDevice tile, int num, bool backlightColourFollowsBaseColour = false) : base(tile, num, backlightColourFollowsBaseColour)
        {
        }

        protected override void SendLedValueToTile(byte ledValue)
        {
            PRIRORA.TempestSerialProtocol.TxMessage ledMessage =
                PRIRORA.TempestSerialProtocol.TxMessage.Allocate(SetUsbLedColourMessage);
            // The cast keeps only the low 16 bits, so the LED number must lie in 0..65535 to
            // address the intended LED.
            ledMessage.AddUShort((ushort) m_num);
            ledMessage.AddByte(ledValue);
            ledMessage.End();

            m_tile.QueueForSend(GetMessageKey(SetUsbLedColourMessage), ledMessage, false);
        }

        protected override void SendAltRgbToTile(Rgb rgbColour)
        {
            PRIRORA.TempestSerialProtocol.TxMessage ledMessage =
                PRIRORA.TempestSerialProtocol.TxMessage.Allocate(SetUsbLedRgbBacklightMessage);
            ledMessage.AddUShort((ushort) m_num);
            // The colour goes out as one 16-bit field rather than as separate channel bytes.
            ledMessage.AddUShort(rgbColour.GetBitValue());
            ledMessage.End();
            m_tile.QueueForSend(GetMessageKey(SetUsbLedRgbBacklightMessage), ledMessage, false);
        }

        protected override void SendMainRgbToTile(Rgb rgbColour)
        {
            PRIRORA.TempestSerialProtocol.TxMessage ledMessage =
                PRIRORA.TempestSerialProtocol.TxMessage.Allocate(SetUsbRgbLedColourMessage);
            ledMessage.AddUShort((ushort) m_num);
            ledMessage.AddUShort(rgbColour.GetBitValue());
            ledMessage.End();
            m_tile.QueueForSend(GetMessageKey(SetUsbRgbLedColourMessage), ledMessage, false);
        }
    }
}
