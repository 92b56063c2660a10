namespace PRIRORA.MidiUtilsLib.MidiV2
{
    using System;
    using System.Linq;

    /// <summary>
    /// Universal MIDI Protocol, system exclusive (sys. ex.) data bytes reader.
    /// </summary>
    public class UmpSysExDataBytesReader
    {
        /// <summary>
        /// The first two bytes of a sys. ex. UMP hold the type/group byte and the status/length
        /// byte. Data starts after them.
        /// </summary>
        private const int UmpSysExDataByteOffset = 2;

        /// <summary>
        /// Reads the 32-bit representation of the Universal MIDI Protocol (UMP) to return the sys. ex. status and its data bytes.
        /// Correctly handles endianness.
        /// </summary>
        /// <param name="data">The 32-bit (integer-based) representation of the UMP packet.</param>
        /// <param name="startIndex">The index to start retrieving bytes from.</param>
        /// <param name="dataBytes">The data bytes carried by the UMP.</param>
        /// <returns>The sys. ex. status.</returns>
        public UmpSysExStatus ReadUmpSysExDataBytes(int[] data, int startIndex, out byte[] dataBytes)
        {
            // Get the UMP as 8 bytes
            var sysExFrameWordBytes1 = BitConverter.GetBytes(data[startIndex]);
            // Reads two words, so startIndex + 1 must be inside the array. The translator checks
            // this before calling.
            var sysExFrameWordBytes2 = BitConverter.GetBytes(data[startIndex + 1]);

            // Just in case we're running on Windows...
            if (MidiUtils.IsUmpLittleEndian)
            {
                Array.Reverse(sysExFrameWordBytes1);
                Array.Reverse(sysExFrameWordBytes2);
            }

            var sysExFrameBytes = new byte[sysExFrameWordBytes1.Length + sysExFrameWordBytes2.Length];
            Buffer.BlockCopy(sysExFrameWordBytes1, 0, sysExFrameBytes, 0, sysExFrameWordBytes1.Length);
            Buffer.BlockCopy(sysExFrameWordBytes2, 0, sysExFrameBytes, sysExFrameWordBytes1.Length, sysExFrameWordBytes2.Length);

            // Status is encoded in the 4-MSB of the 2nd byte of the UMP
            var sysExStatus = (UmpSysExStatus) ((sysExFrameBytes[1]  & 0xF0) >> 4);

            // Length is encoded in the 4-LSB of the 2nd byte of the UMP
            var dataLength = Math.Min(sysExFrameBytes[1]  & 0x0F, sysExFrameBytes.Length - UmpSysExDataByteOffset);

            // The remaining dataLength bytes contain the data (if any), deref them
            dataBytes = new byte[dataLength];
            for (int dataByteCount = 0; dataByteCount < dataLength; dataByteCount++)
            {
                dataBytes[dataByteCount] = sysExFrameBytes[UmpSysExDataByteOffset + dataByteCount];
            }

            return sysExStatus;
        }
    }
}
