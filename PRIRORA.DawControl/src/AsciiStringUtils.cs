/*
 * Treats byte buffers as zero-terminated printable ASCII text and turns MCU display bytes into
 * characters. In ReplaceNonChars, IsChars and ByteArrayToString, a 0x00 byte ends the text, so
 * bytes after it are not checked, replaced or decoded. IsChar supplies the printable range of 32
 * to 126 for the first two.
 */
#region

using System.Text;
#endregion
namespace PRIRORA.DawControl
{
    public static class AsciiStringUtils
    {
        /// <summary>
        /// Rewrites the array in place and sets foundNonChars if any byte before the first zero was
        /// out of range. For example, {0x41, 0x07, 0x00, 0x07} becomes {0x41, replacementChar,
        /// 0x00, 0x07}, and the byte after the zero is left alone.
        /// </summary>
        public static void ReplaceNonChars(byte[] bytes, byte replacementChar, out bool foundNonChars)
        {
            foundNonChars = false;
            var len = bytes.Length;
            for (var i = 0; i < len; i++)
            {
                var b = bytes[i];
                if (b == 0x00)
                {
                    break;
                }
                if (!IsChar(b))
                {
                    bytes[i] = replacementChar;
                    foundNonChars = true;
                }
            }
        }
        /// <summary>
        /// An empty array, or one whose first byte is 0x00, counts as all printable.
        /// </summary>
        public static bool IsChars(byte[] bytes)
        {
            var len = bytes.Length;
            for (var i = 0; i < len; i++)
            {
                var b = bytes[i];
                if (b == 0x00)
                {
                    return true;
                }
                if (!IsChar(b))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsChar(byte b)
        {
            return b >= 32 && b <= 126;
        }

        /// <summary>
        /// Decodes the bytes before the first zero. If the array has no zero, the whole array is
        /// decoded.
        /// </summary>
        public static string ByteArrayToString(byte[] bytes)
        {
            var len = bytes.Length;
            var terminatorIdx = 0;
            for (; terminatorIdx < len; terminatorIdx++)
            {
                if (bytes[terminatorIdx] == 0)
                {
                    break;
                }
            }
            return Encoding.ASCII.GetString(bytes, 0, terminatorIdx);
        }

        /// <summary>
        /// Bytes above 63 carry a dot flag: 0x40 is subtracted and trailingDot is set. Anything
        /// left below 32 is moved up by 0x40, so 0x71 gives '1' with a dot and 0x01 gives 'A'.
        /// </summary>
        public static char TranslateMcuMidiByteToAscii(byte rawMidiByte, out bool trailingDot)
        {
            if (rawMidiByte > 63)
            {
                rawMidiByte -= 0x40;
                trailingDot = true;
            }
            else
            {
                trailingDot = false;
            }

            char retChar;
            if (rawMidiByte >= 32)
            {
                retChar = (char) rawMidiByte;
            }
            else
            {
                retChar = (char) (rawMidiByte + 0x40);
            }
            return retChar;
        }
    }
}
