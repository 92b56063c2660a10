namespace PRIRORA.ValdaRio
{
    // Optional interface for logging communication interface calls for debugging purposes.
    public interface ILogsCommunications
    {
        // Open the log file etc.
        void InitialiseCommsLogger();

        // The device under test was opened.
        void DeviceConnectionOpened();

        // The device under test was closed.
        void DeviceConnectionClosed();

        // Log bytes which have been transmitted
        void LogTransmittedBytes(byte[] bytes, uint numBytesWritten);

        // Log bytes which have been received
        void LogReceivedBytes(byte[] bytes, uint numBytesReceived);
    }
}
