/*
 * Rebuilds the transport position text that an MCU-protocol DAW sends, then reformats it for each
 * DAW. Characters arrive one at a time as controller messages or in bulk as a SysEx payload. Both
 * paths store raw bytes in an 11-byte array in right-to-left order, then rebuild the whole display
 * string from it. Two LED messages decide between bar/beats, SMPTE and samples/HMS views, which
 * selects the separator and the per-DAW formatting. Each rebuild replaces the raw and processed
 * strings and raises TimecodeMessageUpdated, whether or not the text changed.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

#endregion

namespace PRIRORA.DawControl
{
	public class McuTimecodeMessageProcessor
    {
        public event EventHandler TimecodeMessageUpdated;
        private void OnTimecodeMessageUpdated()
        {
            TimecodeMessageUpdated?.Invoke(this, EventArgs.Empty);
        }

        public string FullTimecodeString { get; private set; }
        public string FullRawTimecodeString { get; private set; }
        public bool IsBarBeatsMode => m_displayMode == Mode.BarBeats;
        /// <summary>
        /// Dot flags become '.' or '/' (depending on the DAW) in bar/beats mode, and ':' in every
        /// other mode, including SamplesHms.
        /// </summary>
        private char SeparatorCharForMode => IsBarBeatsMode ? m_barbeatsSeparatorChar : m_smpteSeparatorChar;

        /// <summary>
        /// Values that are not LedDawControlValue are ignored, and any LED state other than LedOn
        /// counts as off.
        /// </summary>
        public void ProcessSmpteNoteOnLedData(DawControlValue value)
        {
            var ledValue = value as LedDawControlValue;
            if (null != ledValue)
            {
                m_smpteLedOn = (ledValue.Value == LedDawControlValue.LedState.LedOn);
                SetDisplayMode();
            }
        }

        public void ProcessBarBeatNoteOnLedData(DawControlValue value)
        {
            var ledValue = value as LedDawControlValue;
            if (null != ledValue)
            {
                m_barBeatsLedOn = (ledValue.Value == LedDawControlValue.LedState.LedOn);
                SetDisplayMode();
            }
        }

        private void SetDisplayMode()
        {
            // With both LEDs on, the code falls through to the Smpte default; with neither on, it
            // selects SamplesHms.
            Mode newDisplayMode = Mode.Smpte;
            if (m_barBeatsLedOn && !m_smpteLedOn)
            {
                newDisplayMode = Mode.BarBeats;
            }
            else if (!m_barBeatsLedOn && m_smpteLedOn)
            {
                newDisplayMode = Mode.Smpte;
            }
            else if (!m_barBeatsLedOn && !m_smpteLedOn)
            {
                newDisplayMode = Mode.SamplesHms;
            }
            // The text is rebuilt only when the mode actually changes, because the separator and
            // per-DAW formatting depend on it. m_displayMode starts as Smpte, the enum's first
            // member.
            if (newDisplayMode != m_displayMode)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, $"SetDisplayMode called with {newDisplayMode}");
                m_displayMode = newDisplayMode;
                UpdateTimecodeStringFromByteArray();
            }
        }

        public void ProcessSingleCharFromControllerMessage(int controller, int midiValue)
        {
            // CC#64 to CC#73 map through their low nibble to array slots 0 to 9; for example,
            // CC#0x45 writes slot 5. Slot 10 is reachable only through SysEx, and other controller
            // numbers are ignored.
            if (controller >= LowControllerNumberValue && controller <= HighControllerNumberValue)
            {
                var charIdx = controller & 0x0F;
                UpdateSingleTimecodeByte(charIdx, (byte) midiValue);
            }
        }

        public void ProcessMultipleCharsFromSysExMessage(byte[] data)
        {
            // Payload byte 0 is skipped. Bytes from index 1 onward fill the array from slot 10
            // down to 0, which turns left-to-right display order into the right-to-left array.
            // Payload bytes after index 11 are dropped, and a shorter payload leaves the low
            // slots, which are the rightmost characters, unchanged.
            byte[] replayData = McuSysExUtils.GetMcuSysExDataPayload(data);
            // An empty payload changes nothing and raises no event.
            if (replayData.Length > 0)
            {
                var idx = McuTimecodeDataArrayLen - 1;
                for (var msgIdx = 1; msgIdx < replayData.Length && idx >= 0; msgIdx++)
                {
                    m_timecodeMidiByteArray[idx--] = replayData[msgIdx];
                }
                UpdateTimecodeStringFromByteArray();
            }
        }
        
        private void UpdateTimecodeStringFromByteArray()
        {
            // Every output slot is reset to a space first, so characters from a longer earlier
            // string don't linger.
            ClearTimecodeChars();
            // Process from the end of the string backwards because we need to add the separator after a blank
            // the separator is an extra char but in the same position.
            var msgCharIdx = McuTimecodeStringLen - 1;
            // Byte slot 0 is the rightmost character and goes to output index 15. Because a dotted
            // byte's separator is written before the byte's own character, the separator ends up
            // to its right.
            for (var byteArrayIdx = 0; byteArrayIdx < McuTimecodeDataArrayLen; byteArrayIdx++)
            {
                var nextChar = AsciiStringUtils.TranslateMcuMidiByteToAscii(m_timecodeMidiByteArray[byteArrayIdx], out var addSeparator);
                // Output index 0 is never written, which leaves 15 slots: 11 characters plus at
                // most 4 separators. If all 11 bytes are dotted, 8 separators and 7 characters
                // fit, and each of the last 4 bytes traces an error.
                if (msgCharIdx > 0 & addSeparator)
                {
                    m_timecodeMessageChars[msgCharIdx--] = SeparatorCharForMode;
                }
                if (msgCharIdx > 0)
                {
                    m_timecodeMessageChars[msgCharIdx--] = nextChar;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, "UpdateTimecodeStringFromByteArray: Failed to build a complete time position string. Bad time position data.");
                }
            }
            // The raw string keeps all 16 slots, including the unused leading one.
            FullRawTimecodeString = new string(m_timecodeMessageChars);
            FullTimecodeString = GetProcessedPositionString(m_timecodeMessageChars);
            OnTimecodeMessageUpdated();
        }
        private string GetProcessedPositionString(char[] timecodeMessageChars)
        {
            string retStr;
            if (m_dawType == DawType.Cubase)
            {
                retStr = GetCubaseProcessedPosition(timecodeMessageChars);
            }
            else if (m_dawType == DawType.Ableton)
            {
                retStr = GetAbletonProcessedPosition(timecodeMessageChars);
            }
            else if (m_dawType == DawType.LogicPro)
            {
                retStr = GetLogicProProcessedPosition(timecodeMessageChars);
            }
            else if (m_dawType == DawType.StudioOne)
            {
                retStr = GetStudioOneProcessedPosition(timecodeMessageChars);
            }
            else
            {
                retStr = new string(timecodeMessageChars).Trim();
            }
            // PadLeft never truncates, so the result is at least 16 characters wide. A longer
            // result, as Studio One's inserted separators can produce, stays as it is.
            return retStr.PadLeft(McuTimecodeStringLen);
        }
        private string GetCubaseProcessedPosition(char[] timecodeMessageChars)
        {
            var str = new string(timecodeMessageChars).Trim();
            if (m_displayMode == Mode.Smpte)
            {
                // In SMPTE mode all whitespace is removed, including gaps between fields. Other
                // modes keep the trimmed text.
                return  Regex.Replace(str, "\\s", "");
            }
            return str;
        }
        private string GetAbletonProcessedPosition(char[] timecodeMessageChars)
        {
            var str = new string(timecodeMessageChars).Trim();
            if (m_displayMode == Mode.BarBeats)
            {
                str = str.TrimStart('0');
                var idx = str.LastIndexOf(m_barbeatsSeparatorChar);
                if (idx != -1)
                {
                    str = str.Substring(0, idx);
                }

                var arr = str.ToCharArray();
                for (var i = 0; i < arr.Length; i++)
                {
                    if (arr[i] == m_barbeatsSeparatorChar)
                    {
                        var afterDotIdx = i + 1;
                        var afterNextIdx = i + 2;
                        if (afterDotIdx < arr.Length && arr[afterDotIdx] == '0')
                        {
                            arr[afterDotIdx] = ' ';
                        }
                        if (afterNextIdx < arr.Length && arr[afterNextIdx] == '0')
                        {
                            arr[afterNextIdx] = ' ';
                        }
                    }
                }

                return new string(arr);
            }
            return str;
        }
        private string GetLogicProProcessedPosition(char[] timecodeMessageChars)
        {
            var str = new string(timecodeMessageChars).Trim();
            if (m_displayMode == Mode.BarBeats)
            {
                if (str.Length >= 3)
                {
                    // Inserts a space before the last three characters, so '1234' becomes '1 234'.
                    // Strings shorter than three characters are left alone.
                    str = str.Insert(str.Length - 3, " ");
                }
            }
            return str;
        }

        private string GetStudioOneProcessedPosition(char[] timecodeMessageChars)
        {
            for (int i = 0; i < timecodeMessageChars.Length; i++)
            {
                // Text that already contains any '.', '/' or ':' is only trimmed. Separators are
                // added only when none are present.
                if (s_separatorChars.Contains(timecodeMessageChars[i]))
                {
                    return new string(timecodeMessageChars).Trim();
                }
            }

            if (m_displayMode == Mode.Smpte || m_displayMode == Mode.BarBeats)
            {
                // The three extra slots hold the inserted separators. Leading slots that are never
                // written stay '\0' and are trimmed off with the spaces.
                char[] str = new char[timecodeMessageChars.Length + 3];
                int writeIdx = str.Length - 1;
                int readIdx = timecodeMessageChars.Length - 1;
                
                // Each separator is written just before the character 3, 5 or 7 places from the
                // end in this right-to-left copy. The separators therefore fall between input
                // positions 12|13, 10|11 and 8|9.
                HashSet<int> addSeparatorIdxList = new HashSet<int> { readIdx - 3, readIdx - 5, readIdx - 7};
                
                while (readIdx >= 0)
                {
                    // skip leading zero in last hours visual field	
                    if (readIdx == timecodeMessageChars.Length - 3 && timecodeMessageChars[readIdx] == '0')
                        readIdx--;
                    
                     // After a '0' at index 13 is skipped, readIdx is 12, so this separator check
                     // still runs in the same pass. The dropped character leaves one spare slot at
                     // the front.
                     if (addSeparatorIdxList.Contains(readIdx))
                    {
                        str[writeIdx] = SeparatorCharForMode;
                        writeIdx--;
                    }

                     // In SMPTE mode the character at index 6 is written as a space instead of
                     // being copied.
                     if (readIdx == timecodeMessageChars.Length - 10 && m_displayMode == Mode.Smpte)
                    {
                        str[writeIdx] = ' ';
                    }
                    else
                     {
                        str[writeIdx] = timecodeMessageChars[readIdx];
                     }
                     
                     readIdx--;
                     writeIdx--;
                }
                return new string(str).Trim('\0', ' ');
            }
            return new string(timecodeMessageChars).Trim();
        }

        /// <summary>
        /// Out-of-range indexes are ignored without a rebuild. A valid write always rebuilds and
        /// raises the event, even if the byte did not change.
        /// </summary>
        private void UpdateSingleTimecodeByte(int arrayIndex, byte value)
        {
            if (arrayIndex >= 0 && arrayIndex < McuTimecodeDataArrayLen)
            {
                m_timecodeMidiByteArray[arrayIndex] = value;
                UpdateTimecodeStringFromByteArray();
            }
        }

        private void ClearTimecodeChars()
        {
            for (int timecodeCharIdx = 0; timecodeCharIdx < McuTimecodeStringLen; timecodeCharIdx++)
            {
                m_timecodeMessageChars[timecodeCharIdx] = ' ';
            }
        }

        /// <summary>
        /// Holds the raw display bytes with slot 0 as the rightmost character. The constructor
        /// fills it with spaces so unset positions show blank.
        /// </summary>
        private readonly byte[] m_timecodeMidiByteArray = new byte[McuTimecodeDataArrayLen];
        private readonly char[] m_timecodeMessageChars = new char[McuTimecodeStringLen];
        private Mode m_displayMode;
        private readonly DawType m_dawType;
        public McuTimecodeMessageProcessor(DawType dawType)
        {
            m_dawType = dawType;
            for (var b = 0; b < McuTimecodeDataArrayLen; b++)
            {
                m_timecodeMidiByteArray[b] = (byte)' '; // ASCII space
            }
            // Bar/beats uses '.' for Cubase, Ableton and Studio One and '/' for every other DAW;
            // SMPTE always uses ':'.
            m_barbeatsSeparatorChar = (m_dawType == DawType.Cubase || m_dawType == DawType.Ableton || m_dawType == DawType.StudioOne) ? s_separatorChars[0] : s_separatorChars[1];
            m_smpteSeparatorChar = s_separatorChars[2];
        }

        /// <summary>
        /// At most 11 display bytes give 11 characters, plus separators, inside the 16-character
        /// string.
        /// </summary>
        private const int McuTimecodeDataArrayLen = 11;
        private const int McuTimecodeStringLen = 16;
        private const int LowControllerNumberValue = 0x40; // CC#64
        private const int HighControllerNumberValue = 0x49; // CC#73
        private const int DotSeparatorIdx = 0;
        private const int SlashSeparatorIdx = 1;
        private const int ColonSeparatorIdx = 2;

        private enum Mode
        {
            Smpte,
            BarBeats,
            SamplesHms,
        }

        /// <summary>
        /// At Information level, the Verbose mode-change traces are not emitted unless the switch
        /// is lowered.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("McuTimecodeMessageProcessor", SourceLevels.Information);
        private bool m_smpteLedOn;
        private bool m_barBeatsLedOn;
        private readonly char m_barbeatsSeparatorChar;
        private readonly char m_smpteSeparatorChar;
        /// <summary>
        /// Order matters because the constructor reads these by position: 0 is '.', 1 is '/' and 2
        /// is ':'.
        /// </summary>
        private static readonly List<char> s_separatorChars = new List<char>() { '.', '/', ':'};

    }
}
