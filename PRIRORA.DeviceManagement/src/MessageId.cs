namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Codes of the tile messages for the device's outputs and settings (the code byte of FF code
    /// len payload crc), beside TempestMessageCodes. CalibrateFaderTouchSensing is answered with the
    /// same code when the touch calibration is complete; ErrorEvent carries a ushort error code;
    /// DeviceSerial writes the ASCII serial to the tile.
    /// </summary>
    public enum MessageId : byte
    {
        MonoLedDisplay = 20,
        FaderPosition = 21,
        FaderMotorEnable = 22,
        AnalogueMeter = 23,
        FaderMoveThreshold = 24,
        SurfaceIntensity = 25,
        ScreenIntensity = 26,
        CalibrateFaderTouchSensing = 27,
        InitComplete = 28,
        ErrorEvent = 29,
        DeviceSerial = 30
    }
}
