namespace PRIRORA.TempestSerialProtocol
{
    /// <summary>
    /// Message codes of the tile protocol (the code byte of FF code len payload crc). A reply
    /// carries the code of its request. The values agree with NorsaRo's MessageCodesEx where both
    /// name a message, and the keyboard and mouse packets are EvratixDisplay's CyrefenMessages'
    /// keyboard and mouse control; codes 45, 51, 52, 56 to 59, 102 and 103 are taken by other
    /// message sets.
    /// </summary>
    public static class TempestMessageCodes
    {
        /// <summary>
        /// Requests the device answers while a tile is being identified: whether it is a tile
        /// (one byte), its tile type id (ushort) and its init flags (int).
        /// </summary>
        public const byte CODE_GET_IS_TILE = 1;
        public const byte CODE_GET_TILE_ID = 2;
        public const byte CODE_INIT_TILE = 3;

        /// <summary>
        /// Events the tile reports.
        /// </summary>
        public const byte CODE_SWITCH_EVENT = 10;
        public const byte CODE_ENCODER_DELTA_EVENT = 11;
        public const byte CODE_ENCODER_TOUCH_EVENT = 12;
        public const byte CODE_FADER_TOUCH_EVENT = 13;
        public const byte CODE_FADER_POSITION_EVENT = 14;

        public const byte CODE_SEND_HIBERNATION_STATE = 71;
        /// <summary>
        /// Answered with a uint main version, then a module index byte and uint version per sub
        /// module.
        /// </summary>
        public const byte CODE_GET_FIRMWARE_VERSION = 75;
        /// <summary>
        /// Asks for the ushort hardware version.
        /// </summary>
        public const byte CODE_GET_HW_VERSION = 78;

        public const byte CODE_GET_FIRMWARE_STATUS = 80;
        public const byte CODE_SEND_FIRMWARE_CHECKSUM = 81;
        public const byte CODE_SEND_FIRMWARE_DATA = 82;

        public const byte CODE_SEND_KEY_CONTROL_PACKET = 106;
        public const byte CODE_SEND_MOUSE_CONTROL_PACKET = 105;
        public const byte CODE_SEND_MEDIA_KEY_CONTROL_PACKET = 92;
        public const byte CODE_SEND_SPCP_HOST_DATA = 95;

        /// <summary>
        /// Carries the ushort id of a command; the device answers with the same code and id.
        /// </summary>
        public const byte CODE_SEND_ACK = 99;

        public const byte CODE_SEND_CYREFEN_INIT_DISPLAYS = 100;

        /// <summary>
        /// The error code of a graphics error (ValdaRio's ERROR_CODE_GRAPHICS_ERROR); one byte
        /// follows, one of the GRAPHICS_ values.
        /// </summary>
        public const ushort EVENT_GRAPHICS_ERROR = 420;
        public const byte GRAPHICS_INVALID_COMMAND = 1;
        public const byte GRAPHICS_COMMAND_FIFO_FULL = 2;
        public const byte GRAPHICS_INVALID_DISPLAY_ADDRESS = 3;
        public const byte GRAPHICS_INVALID_CACHE_ADDRESS = 4;

        /// <summary>
        /// The control type byte of fader touch and position events.
        /// </summary>
        public const byte FADER = 0;
        public const byte ABS_ENCODER = 1;
    }
}
