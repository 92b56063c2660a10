namespace PRIRORA.SerialFramework
{
    /// <summary>
    /// Transport behind a Connection; each call reports success as a bool rather than throwing.
    /// </summary>
    public abstract class CommsDriver
    {
        public abstract bool IsRunning { get; }
        public abstract bool Open(string deviceId);
        public abstract bool Close();
        public abstract bool Flush();
        /// <summary>
        /// Sends whatever the message holds, so End should already have run to fill in the length
        /// and checksum.
        /// </summary>
        public abstract bool SendMessage(TxMessage txMessage);
        /// <summary>
        /// Called by a Connection when it wants to read data.
        /// </summary>
        protected internal abstract bool ReadData(uint numBytesToRead, byte[] dataBuffer, int timeOutSeconds = 0);
    }
}
