using PRIRORA.UtilsLib.MemoryPool;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace PRIRORA.SerialFramework
{
    /// <summary>
    /// Represents a sent message.
    /// </summary>
    public class TxMessage : IMemoryPoolable, IDisposable
    {
        // Index at which the message payload length field can be found in the buffer. This is the third byte in the header.
        private const int PayloadLengthIndex = 2;
        // Index at which the message payload field begins in the buffer. The payload begins directly after the message header.
        private const int PayloadStartIndex = 3;

        private readonly byte[] m_buffer;
        private readonly BinaryWriter m_binaryWriter;
        private readonly bool m_crcSkipStartCode;

        /// <summary>
        /// bufferSize fixes the largest message, since the MemoryStream over a fixed array cannot
        /// grow and writing past it throws.
        /// </summary>
        protected TxMessage(int bufferSize, bool crcSkipStartCode)
        {
            m_buffer = new byte[bufferSize];
            m_binaryWriter = new BinaryWriter(new MemoryStream(m_buffer));
            m_crcSkipStartCode = crcSkipStartCode;
        }

        public byte[] Buffer => m_buffer;
        public int Length => (int)m_binaryWriter.BaseStream.Position;
        
        public void Reset()
        {
            // Only moves the write position back; old bytes stay in the buffer until overwritten,
            // and Length drops to zero.
            m_binaryWriter.Seek(0, SeekOrigin.Begin);
        }

        public void Free()
        {

        }

        public void AddBool(bool b)
        {
            m_binaryWriter.Write(b);
        }

        public void AddByte(byte b)
        {
            m_binaryWriter.Write(b);
        }
        
        public void AddSByte(sbyte b)
        {
            m_binaryWriter.Write(b);
        }

        public void AddShort(short s)
        {
            m_binaryWriter.Write(s);
        }

        public void AddUShort(ushort us)
        {
            m_binaryWriter.Write(us);
        }

        public void AddInt(int i)
        {
            m_binaryWriter.Write(i);
        }
        
        public void AddUInt(uint ui)
        {
            m_binaryWriter.Write(ui);
        }

        public void AddBuffer(byte[] buffer)
        {
            m_binaryWriter.Write(buffer);
        }

        public void AddBuffer(byte[] buffer, int start, byte length)
        {
            // length is a byte, so one call copies at most 255 bytes.
            m_binaryWriter.Write(buffer, start, length);
        }

        /// <summary>
        /// The caller must first have written the start code, a command byte and a placeholder
        /// length byte, followed by the payload; End then fills in the length and appends the
        /// checksum.
        /// </summary>
        public void End()
        {
            var endPos = (int)m_binaryWriter.BaseStream.Position;

            // Must write the payload length after the payload but into the space at the beginning of the message.
            var payloadLength = endPos - PayloadStartIndex;
            m_binaryWriter.BaseStream.Position = PayloadLengthIndex;
            // Cast to a byte, so a payload over 255 bytes is stored modulo 256.
            m_binaryWriter.Write((byte)payloadLength);

            // Writing the length moved the position, so it is put back to the end before the
            // checksum is appended.
            m_binaryWriter.BaseStream.Position = endPos;
            byte crc = 0;
            var num = Length;

            // Some protocols don't include the start header in the CRC.
            var start = 0;
            if (m_crcSkipStartCode)
            {
                start = 1;
            }
            for (var i = start; i < num; ++i)
            {
                // Byte addition wraps, so the checksum is the sum modulo 256; for 0x80 + 0x90 it
                // is 0x10.
                crc += m_buffer[i];
            }
            // The checksum is not counted in its own sum; Length now includes it.
            m_binaryWriter.Write(crc);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            for (var i = 0; i < PayloadStartIndex; i++)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", Buffer[i]);
            }

            sb.Append("| ");

            var num = Length;
            // Stops one byte early so the final checksum byte is shown apart from the payload.
            for (var i = PayloadStartIndex; i < num - 1; i++)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", Buffer[i]);
            }

            sb.Append("| ");
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", Buffer[Length - 1]);

            return sb.ToString();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_binaryWriter?.Dispose();
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
