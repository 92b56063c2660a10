using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// The pieces of MCU SysEx: the header, the unit's serial number, the connection challenge
    /// and the firmware version.
    /// </summary>
    public static class McuSysExUtils
    {
        /// <summary>
        /// 00 00 66 (the manufacturer) and the unit id, before the message id.
        /// </summary>
        public const int HeaderLength = 4;

        public const int SerialNumberLength = 7;

        public static readonly IReadOnlyList<byte> VersionByteList = Encoding.ASCII.GetBytes("V1.00");

        private static readonly Random s_random = new Random();

        /// <summary>
        /// Seven ASCII characters, one serial number per port, so a DAW tells the units apart.
        /// </summary>
        public static List<byte> GetSerialNumber(int portIndex)
        {
            return Encoding.ASCII.GetBytes($"PRR{portIndex % 10000:D4}").ToList();
        }

        /// <summary>
        /// Four random 7-bit bytes sent with the connection query.
        /// </summary>
        public static List<byte> GetChallengeBytes()
        {
            lock (s_random)
            {
                return Enumerable.Range(0, 4).Select(_ => (byte)s_random.Next(0x80)).ToList();
            }
        }

        /// <summary>
        /// True for a SysEx (without F0 and F7) from an MCU host: 00 00 66 and the unit id.
        /// </summary>
        public static bool IsMcuSysEx(byte[] data)
        {
            return data.Length > HeaderLength && data[0] == 0x00 && data[1] == 0x00 && data[2] == 0x66;
        }

        /// <summary>
        /// The message id and its bytes, after the header; empty for a message that has no more.
        /// </summary>
        public static byte[] GetMcuSysExDataPayload(byte[] data)
        {
            return data.Length > HeaderLength ? data.Skip(HeaderLength).ToArray() : Array.Empty<byte>();
        }
    }
}
