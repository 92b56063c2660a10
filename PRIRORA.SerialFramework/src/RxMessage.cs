/*
 * Holds one received frame as a fixed header buffer and a payload buffer, and reads typed values
 * in sequence from the payload through a BinaryReader. The command code and payload length are
 * read from header positions given by the subclass constructor. Each Get call advances the shared
 * reader position, so values must be read in the order they appear, and Reset rewinds it so the
 * same instance can be read again.
 */
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.MemoryPool;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace PRIRORA.SerialFramework
{
    /// <summary>
    /// Represents a received message sent from the device.
    /// </summary>
    public class RxMessage : IMemoryPoolable, IDisposable
    {
        private readonly uint m_headerLength;
        private readonly int m_commandCodeIndex;
        private readonly int m_payloadLengthIndex;

        private readonly byte[] m_headerBuffer;
        private readonly byte[] m_payloadBuffer;
        private readonly BinaryReader m_binaryReader;
        private readonly StringBuilder m_stringBuilder;

        /// <summary>
        /// Both buffers are allocated once and never resized, so headerLen and payloadLen cap every
        /// frame this instance can hold; both index arguments must be below headerLen or Code and
        /// PayloadLength throw.
        /// </summary>
        protected RxMessage(uint headerLen, int payloadLen, int commandCodeIndex, int payloadLengthIndex)
        {
            m_headerBuffer = new byte[headerLen];
            m_payloadBuffer = new byte[payloadLen];
            m_headerLength = headerLen;
            m_commandCodeIndex = commandCodeIndex;
            m_payloadLengthIndex = payloadLengthIndex;

            // The MemoryStream wraps m_payloadBuffer itself, so bytes later written into
            // PayloadBuffer are what the Get methods read.
            m_binaryReader = new BinaryReader(new MemoryStream(m_payloadBuffer));
            m_stringBuilder = new StringBuilder(128);
        }

        public void Reset()
        {
            // Only the read position is rewound; both buffers keep their previous bytes until
            // overwritten.
            m_binaryReader.BaseStream.Position = 0;
        }

        public void Free()
        {

        }

        public byte[] HeaderBuffer => m_headerBuffer;
        public byte[] PayloadBuffer => m_payloadBuffer;
        /// <summary>
        /// The first header byte, for protocols whose header holds the start code.
        /// </summary>
        public virtual byte StartCode => m_headerBuffer[0];
        public byte Code => m_headerBuffer[m_commandCodeIndex];
        public byte PayloadLength => m_headerBuffer[m_payloadLengthIndex];
        public uint HeaderLength => m_headerLength;

        public bool GetBool()
        {
            return m_binaryReader.ReadBoolean();
        }

        public byte GetByte()
        {
            return m_binaryReader.ReadByte();
        }

        public sbyte GetSByte()
        {
            return m_binaryReader.ReadSByte();
        }

        public short GetShort()
        {
            return m_binaryReader.ReadInt16();
        }

        public ushort GetUShort()
        {
            return m_binaryReader.ReadUInt16();
        }

        public int GetInt()
        {
            return m_binaryReader.ReadInt32();
        }

        public uint GetUInt()
        {
            return m_binaryReader.ReadUInt32();
        }

        public ushort GetUShortBigEndian()
        {
            return BinaryReaderHelpers.ReadUInt16BigEndian(m_binaryReader);
        }

        /// <summary>
        /// Appends each byte as one char up to a zero terminator, which is consumed but not
        /// included, so bytes 41 42 00 give "AB". With no zero before the buffer ends, ReadByte
        /// throws EndOfStreamException.
        /// </summary>
        public string GetString()
        {
            m_stringBuilder.Clear();

            byte b;
            while ((b = m_binaryReader.ReadByte()) != 0)
            {
                m_stringBuilder.Append((char)b);
            }
            return m_stringBuilder.ToString();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();

            foreach (var b in HeaderBuffer)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", b);
            }

            sb.Append("| ");

            for (var i = 0; i < PayloadLength; i++)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", PayloadBuffer[i]);
            }

            sb.Append("| ");
            // The byte just past the payload is printed on its own, which needs a payload buffer
            // of at least PayloadLength + 1 bytes: with PayloadLength 4, indices 0 to 3 are
            // printed, then index 4.
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0:x2} ", PayloadBuffer[PayloadLength]);

            return sb.ToString();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_binaryReader?.Dispose();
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
