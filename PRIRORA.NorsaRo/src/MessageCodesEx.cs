namespace PRIRORA.NorsaRo
{
    /// <summary>
    /// Byte codes for USB messages beyond the base set; the gaps between values are left unassigned
    /// here, so a new code must not reuse one already taken elsewhere.
    /// </summary>
    public static class MessageCodesEx
    {
        public const byte USB_SET_RGB_OEN = 45;

        /// <summary>
        /// Codes 51 and 52 are events the device reports, not commands the host sends.
        /// </summary>
        public const byte USB_DO_FADER_POSITION_REACHED_EVENT = 51;
        public const byte USB_DO_BACKSTOP_PFL_DETECT_EVENT = 52;

        public const byte USB_SET_RGB_MAIN_COLOUR_EX = 56;
        public const byte USB_SET_RGB_ALT_COLOUR_EX = 57;
        public const byte USB_SET_RGB_TRANSITION_COLOUR_EX = 58;
        public const byte USB_SET_RGB_LED_EX = 59;

        /// <summary>
        /// The device answers this with USB_CMD_ID_ACK carrying 0x10 or 0x20.
        /// </summary>
        public const byte USB_SET_HIBERNATION = 71;

        public const byte USB_GET_SOFTWARE_VERSION_INT = 75;
        public const byte USB_GET_HW_VERSION = 78;

        /// <summary>
        /// this message is sent by the device after the host machine has issued the SetHibernation command.
        /// the payload shall be set to 0x10 (Hibernate/'standby') or 0x20 (Exit Hibernate/'operational'), depending
        /// on the original SetHibernation command.
        /// the host should check this message to confirm that the device has entered the intended state.
        /// </summary>
        public const byte USB_CMD_ID_ACK = 99; // 0x63
    }
}
