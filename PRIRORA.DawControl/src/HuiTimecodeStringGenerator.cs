/*
 * Turns timecode bytes from HUI SysEx messages into a ten-character display string.
 * UpdateTimecodeStringFromSysExData stores the bytes after the six-byte header, in reverse order,
 * in a ten-byte buffer that persists between calls. GetCurrentTimecodeString renders that buffer
 * with the bar/beats flag set through SetBarBeatsMode. GetHuiSysExDataPayload is a standalone
 * helper that returns the same post-header bytes as a new array.
 */
using Options;
using System;

namespace PRIRORA.DawControl
{
    public class HuiTimecodeStringGenerator
    {
        /// <summary>
        /// Start of data after PriroRa start-byte
        /// </summary>
        private const byte HuiFirstMessageDataByteIndex = 6;
        /// <summary>
        /// Holds the latest timecode bytes in reverse arrival order; entries that a shorter message
        /// does not reach keep their earlier values.
        /// </summary>
        private readonly byte[] m_timecodeData;
        private const int TimecodeStringLen = 10;
        private const int TimecodeDataLen = 10;
        private bool m_displayBarBeatsMode;

        public HuiTimecodeStringGenerator()
        {
            m_timecodeData = new byte[TimecodeDataLen];
        }

        public bool IsBarBeatsMode
        {
            get { return m_displayBarBeatsMode; }
        }

        public void SetBarBeatsMode(bool isBarBeats)
        {
            m_displayBarBeatsMode = isBarBeats;
        }

        public static byte[] GetHuiSysExDataPayload(byte[] data)
        {
            // A message of exactly six bytes passes this check and yields an empty copy, the same
            // result as a shorter message.
            if (data.Length >= HuiFirstMessageDataByteIndex)
            {
                var id = new byte[data.Length - HuiFirstMessageDataByteIndex];
                Array.Copy(data, HuiFirstMessageDataByteIndex, id, 0, id.Length);
                return id;
            }

            return Array.Empty<byte>();
        }

        public void UpdateTimecodeStringFromSysExData(byte[] sysExData)
        {
            // Fills from the end: with four payload bytes, sysExData[6] lands at index 9 and
            // sysExData[9] at index 6, while payload bytes past the tenth are dropped.
            int dataIndex = TimecodeDataLen - 1;
            for (int i = HuiFirstMessageDataByteIndex; i < sysExData.Length; i++)
            {
                if (dataIndex >= 0)
                {
                    m_timecodeData[dataIndex--] = sysExData[i];
                }
            }
        }

        public string GetCurrentTimecodeString()
        {
            // Renders from the stored buffer on each call, so the result reflects the last update
            // and the mode at call time.
            return GenerateTimecodeString(m_timecodeData, m_displayBarBeatsMode);
        }

        /// <summary>
        /// Reads the buffer from index 9 down and fills the string from its right end, so the first
        /// payload byte becomes the rightmost character; positions never reached stay spaces.
        /// </summary>
        private static string GenerateTimecodeString(byte[] timecodeData, bool isBarBeatsFormat)
        {
            var newTimecodeString = new Char[TimecodeStringLen];
            for (int i = 0; i < TimecodeStringLen; i++)
            {
                newTimecodeString[i] = ' ';
            }
            int newTimecodeStringIndex = TimecodeStringLen - 1;
            for (int i = TimecodeStringLen - 1; i >= 0; i--)
            {
                // ignore high nibble(ignore first HhMmSsFf messages)
                if (timecodeData[i] == 0x30)
                {
                    //beat color code, not displayed
                    if (isBarBeatsFormat)
                    {
                        newTimecodeString[newTimecodeStringIndex] = '|'; //indicate Bar/Beat mode
                    }
                    else
                    {
                        newTimecodeString[newTimecodeStringIndex] = ':'; //offset for next digit
                    }
                    // A 0x30 byte takes two positions, a separator and then a blank, so each write
                    // is followed by a check that stops once index 0 has been filled.
                    newTimecodeStringIndex--;

                    if (newTimecodeStringIndex == -1) break;

                    newTimecodeString[newTimecodeStringIndex] = ' ';
                    newTimecodeStringIndex--;
                    
                    if (newTimecodeStringIndex == -1) break;

                }
                else if (AsciiStringUtils.IsChar(timecodeData[i]))
                {
                    newTimecodeString[newTimecodeStringIndex] = Convert.ToChar(timecodeData[i]); //expect |,-,F,1,2,3,4
                    newTimecodeStringIndex--;


                    if (newTimecodeStringIndex == -1) break;
                }
                else
                {
                    // Bit 0x10 adds a separator to the right of the digit; for example, 0x15
                    // without bar/beats mode writes ':' and then '5', which reads as "5:".
                    if ((timecodeData[i] & 0x10) != 0)
                    {
                        //beat color code
                        if (isBarBeatsFormat)
                        {
                            newTimecodeString[newTimecodeStringIndex] = '|'; //indicate Bar/Beat mode
                        }
                        else
                        {
                            newTimecodeString[newTimecodeStringIndex] = ':'; //offset for next digit
                        }
                        newTimecodeStringIndex--;

                        if (newTimecodeStringIndex == -1) break;
                    }
                    // Adding 0x30 to the low nibble gives its ASCII digit, so 0x07 becomes '7'.
                    newTimecodeString[newTimecodeStringIndex] = Convert.ToChar((timecodeData[i] & 0x0F) + 0x30); //get low nibble
                    newTimecodeStringIndex--;
                    if (newTimecodeStringIndex == -1) break;
                    }
            }
            return new string(newTimecodeString);




        }


    }
}
