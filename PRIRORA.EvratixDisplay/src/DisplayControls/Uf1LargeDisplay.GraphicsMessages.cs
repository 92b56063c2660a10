/*
 * Builds and queues the byte messages that update the large display's graphics items, one method
 * per item. Every method follows the same sequence: allocate a TxMessage with argument 103, write
 * the byte 1, write a per-item byte, append the payload, call End, and hand the message with a
 * label string to m_priroraDevice.QueueForSend. Payloads take three forms: single bitmask or mode
 * bytes, fixed groups of four per-strip entries, or strip-indexed text whose characters are cast
 * straight to bytes after a length limit is applied. No method keeps state of its own. They read
 * only the device, the trace source, and the lookup table and length constants defined elsewhere
 * in the class.
 */
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.DisplayUtils;
using System;
using System.Linq;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using PRIRORA.Utils;
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public partial class Uf1LargeDisplay : QuanoViaControl<Uf1LargeDisplayUpdateInfo, Uf1LargeDisplayLatestValues>
    {
        /// <summary>
        /// Sends the top mode as one byte cast from NcGraphicsTopMode, so the numeric values of
        /// that enum's members are the values that reach the device.
        /// </summary>
        private void SendGraphicsTopMode(NcGraphicsTopMode topMode)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "SendGraphicsTopMode Updating TopMode to {0}", topMode);
            // Allocation with 103 and the leading byte 1 are shared by every sender below. Only
            // the second byte (here 1) and the payload that follows it differ between methods.
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(1);
            xMessage.AddByte((byte)topMode);
            xMessage.End();

            // The message is ended before it is queued, and every method here keeps that order.
            // For fixed items the label is a constant string, formatted with no arguments.
            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_TOP_MODE"),
                xMessage);
        }

        /// <summary>
        /// Sends the pre/post selection as one raw bitmask byte under item byte 2. The byte passes
        /// through unchanged, so the caller sets the bit meanings.
        /// </summary>
        private void SendGraphicsPrePostSel(byte prePostBitmask)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "SendGraphicsTopPrePostSel Updating pre/post to {0}", prePostBitmask);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(2);
            xMessage.AddByte(prePostBitmask);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_PRE_POST_SEL"),
                xMessage);
        }

        /// <summary>
        /// Sends the mute selection bitmask unchanged as one byte under item byte 3.
        /// </summary>
        private void SendGraphicsMuteSel(byte muteSelBitmask)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "SendGraphicsMuteSel Updating mute selection bitmask to {0}", muteSelBitmask);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(3);
            xMessage.AddByte(muteSelBitmask);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_MUTE_SEL"),
                xMessage);
        }

        /// <summary>
        /// Writes one strip's top text as the strip index followed by one byte per character, with
        /// no terminator or padding, so the payload length follows the text length. For example,
        /// strip 2 with "Vocals" gives 1, 4, 2 and then six character bytes.
        /// </summary>
        private void SendGraphicsTopString(byte stripIndex, string topStringContent)
        {
            // Strip indices 0 to 3 are the accepted range, matching the four-entry arrays that the
            // per-strip senders below take. A null text would also fail at the Length read below.
            PriroraAssert.Assert(stripIndex < 4, "SendGraphicsTopStr: Invalid strip index");
            PriroraAssert.Assert(topStringContent != null, "SendGraphicsTopStr: Top string text was null");

            s_trace.TraceEvent(TraceEventType.Verbose, "SendGraphicsTopStr Updating strip index {0} Top string to {1}", stripIndex, topStringContent);

            // Text longer than 11 characters is logged as a warning and passed through Truncate
            // with that limit instead of being rejected, so the display still receives an update.
            if (topStringContent.Length > 11)
            {
                s_trace.TraceEvent(TraceEventType.Warning, "SendGraphicsTopStr: '" + topStringContent + "' contained too many characters");
                topStringContent = topStringContent.Truncate(11);
            }

            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(4);
            xMessage.AddByte(stripIndex);
            foreach (char c in topStringContent)
            {
                // The cast keeps only the low eight bits of each UTF-16 char, so characters above
                // U+00FF do not arrive as themselves.
                byte convertedChar = (byte)c;
                xMessage.AddByte(convertedChar);
            }
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_TOP_STRING {0}", stripIndex),
                xMessage);
        }

        /// <summary>
        /// Sends the top string selection bitmask as one byte under item byte 5.
        /// </summary>
        private void SendGraphicsTopStrSel(byte topStrSelBitmask)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "SendGraphicsTopStrSel: Updating Top string selected bitmask to {0}", topStrSelBitmask);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(5);
            xMessage.AddByte(topStrSelBitmask);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_TOP_STR_SEL"),
                xMessage);
        }

        /// <summary>
        /// Uses the same layout as SendGraphicsTopString, but under item byte 11 with an
        /// 8-character limit. A 10-character name is logged and sent as 8 bytes after the strip
        /// index.
        /// </summary>
        private void SendTrackName(byte stripIndex, String trackName)
        {
            PriroraAssert.Assert(stripIndex < 4, "SendTrackName: Invalid strip index");
            PriroraAssert.Assert(trackName != null, "SendTrackName: Track name text was null");

            s_trace.TraceEvent(TraceEventType.Verbose, "SendTrackName: Updating strip index {0} Track name to {1}", stripIndex, trackName);

            if (trackName.Length > 8)
            {
                s_trace.TraceEvent(TraceEventType.Warning, "SendTrackName: '" + trackName + "' contained too many characters");
                trackName = trackName.Truncate(8);
            }

            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(11);
            xMessage.AddByte(stripIndex);
            foreach (char c in trackName)
            {
                byte convertedChar = (byte)c;
                xMessage.AddByte(convertedChar);
            }
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_TRK_NAME {0}", stripIndex),
                xMessage);
        }

        /// <summary>
        /// Combines each strip's low zone mode with that strip's bar display mode into one
        /// NcUf8GraphicsLowZoneMode. The four results are then written as bytes, in strip order,
        /// after item byte 13.
        /// </summary>
        private void SendLowZoneModes(NucleusXGraphicsLowZoneMode[] lowZoneModes, BarValueDisplayMode[] barDisplayModes)
        {
            PriroraAssert.Assert(lowZoneModes.Length == 4 && barDisplayModes.Length == 4,
                "SendLowZoneMode: Invalid number of low zone mode values");

            s_trace.TraceEvent(TraceEventType.Verbose, "SendLowZoneModes: Updating low zone modes");

            NcUf8GraphicsLowZoneMode[] ncLowZoneModes = new NcUf8GraphicsLowZoneMode[4];
            // The loop always reads exactly four entries. Extra entries in either array are
            // ignored, and a shorter array throws IndexOutOfRangeException if execution gets past
            // the assertion.
            for (int i = 0; i < 4; i++)
            {
                ncLowZoneModes[i] = lowZoneModes[i].ToNcUf8GraphicsLowZoneMode(barDisplayModes[i]);
            }

            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(13);
            foreach (NcUf8GraphicsLowZoneMode lowZoneMode in ncLowZoneModes)
            {
                xMessage.AddByte((byte)lowZoneMode);
            }
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_LOW_ZONE_MODE"),
                xMessage);
        }

        /// <summary>
        /// Uses the same layout as the other strip text senders, under item byte 14. Its limit is
        /// the class constant MidiCcLowStringMaxLength, so changing that constant changes how much
        /// text is sent.
        /// </summary>
        private void SendLowString(byte stripIndex, String lowString)
        {
            PriroraAssert.Assert(stripIndex < 4, "SendLowString: Invalid strip index");
            PriroraAssert.Assert(lowString != null, "SendLowString: Low string text was null");

            s_trace.TraceEvent(TraceEventType.Verbose, "SendLowString: Updating strip index {0} Low string to {1}", stripIndex, lowString);

            if (lowString.Length > MidiCcLowStringMaxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, "SendLowString: '" + lowString + "' contained too many characters");
                lowString = lowString.Truncate(MidiCcLowStringMaxLength);
            }

            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(14);
            xMessage.AddByte(stripIndex);
            foreach (char c in lowString)
            {
                byte convertedChar = (byte)c;
                xMessage.AddByte(convertedChar);
            }
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_LOW_STR {0}", stripIndex),
                xMessage);
        }

        /// <summary>
        /// Sends four 16-bit low bar values, one per strip, each written with AddUShort, so the
        /// payload is eight bytes after the header. The item byte comes from
        /// NcUf1GraphicsObjectId.GobjLowbarData instead of a literal.
        /// </summary>
        private void SendLowbarData(ushort[] lowbarData)
        {
            PriroraAssert.Assert(lowbarData.Length == 4, "SendLowbarData: Invalid number of low bar data entries");
            s_trace.TraceEvent(TraceEventType.Verbose, "SendLowbarData: Updating low bar data");

            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte((byte)NcUf1GraphicsObjectId.GobjLowbarData);
            foreach (ushort lowbarValue in lowbarData)
            {
                xMessage.AddUShort(lowbarValue);
            }
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_LOWBAR_DATA"),
                xMessage);
        }

        /// <summary>
        /// Sends two payload bytes: the highlight bitmask, then the dim flag. Convert.ToByte turns
        /// the flag into 1 for true and 0 for false.
        /// </summary>
        void SendMidZoneHighlighted(byte midZoneHighlightedBitmask, bool dimWhenMidZoneHighlightOff)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Updating Mid zone active state to {0}", midZoneHighlightedBitmask);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(6);
            xMessage.AddByte(midZoneHighlightedBitmask);
            xMessage.AddByte(Convert.ToByte(dimWhenMidZoneHighlightOff));
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_MID_ZONE_ACTIVE"),
                xMessage);
        }

        /// <summary>
        /// Sends the top zone on bitmask unchanged as one byte under item byte 16.
        /// </summary>
        private void SendTopZoneOn(byte topZoneOnBitmask)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating TopZoneOn to {0}", topZoneOnBitmask);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(16);
            xMessage.AddByte(topZoneOnBitmask);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_TOP_ZONE_ON"),
                xMessage);
        }

        /// <summary>
        /// This is the only public sender in this file. Each DawAutoStatus is mapped through
        /// ToNcGraphicsAutoStatus and written as one byte, giving four bytes in strip order.
        /// </summary>
        public void SendAutoStatusValues(DawAutoStatus[] autoStatusValues)
        {
            PriroraAssert.Assert(autoStatusValues.Length == 4, "SendAutoStatusValues: Had invalid number of entries");
            s_trace.TraceEvent(TraceEventType.Verbose, "SendAutoStatusValues: Updating auto status values");

            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(19);

            foreach (DawAutoStatus autoStatus in autoStatusValues)
            {
                NcGraphicsAutoStatus ncAutoStatus = autoStatus.ToNcGraphicsAutoStatus();
                xMessage.AddByte((byte)ncAutoStatus);
            }
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_AUTO_STATUS"),
                xMessage);
        }

        /// <summary>
        /// Copies the four meter bytes as given with AddBuffer. No scaling or range check happens
        /// here, so the caller must already hold device-ready values.
        /// </summary>
        private void SendMeterCompValues(byte[] meterCompValues)
        {
            PriroraAssert.Assert(meterCompValues.Length == 4, "SendMeterCompValues: Had invalid number of meter values");
            s_trace.TraceEvent(TraceEventType.Verbose, "SendMeterCompValues: Updating meter comp values");

            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(21);
            xMessage.AddBuffer(meterCompValues);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_METER_COMP"),
                xMessage);
        }

        /// <summary>
        /// Works the same way as SendMeterCompValues, with the four gate bytes sent under item byte
        /// 22.
        /// </summary>
        private void SendMeterGateValues(byte[] meterGateValues)
        {
            PriroraAssert.Assert(meterGateValues.Length == 4, "SendMeterGateValues had invalid number of meter values");
            s_trace.TraceEvent(TraceEventType.Verbose, "SendMeterGateValues: Updating meter gate values");

            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(22);
            xMessage.AddBuffer(meterGateValues);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_METER_GATE"),
                xMessage);
        }

        /// <summary>
        /// Writes each LedColourType as one byte cast from the enum, giving four entries in strip
        /// order.
        /// </summary>
        private void SendTopBgColours(LedColourType[] topBgColours)
        {
            PriroraAssert.Assert(topBgColours.Length == 4, "SendTopBgColours had invalid number of colour entries");
            s_trace.TraceEvent(TraceEventType.Verbose, "SendTopBgColours: Updating top background colours");

            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(24);

            foreach (LedColourType bgColour in topBgColours)
            {
                xMessage.AddByte((byte)bgColour);
            }
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_TOP_BG_COLOUR"),
                xMessage);
        }

        /// <summary>
        /// The mode byte comes before the ten segment bytes, giving eleven payload bytes after item
        /// byte 25.
        /// </summary>
        private void SendTimecodeSegments(byte[] segmentedDigitsBytes, TileObjectDisplayMode timecodeMode)
        {
            PriroraAssert.Assert(segmentedDigitsBytes.Length == 10,
                "Invalid number of segmented digits for timecode.");
            s_trace.TraceEvent(TraceEventType.Verbose, "SendTimecodeSegments: Updating timecode segments");

            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(25);
            xMessage.AddByte((byte)timecodeMode);
            xMessage.AddBuffer(segmentedDigitsBytes);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_TIMECODE_DATA"),
                xMessage);
        }

        /// <summary>
        /// Sends the mid zone mode as one byte cast from NcUf1MidZoneMode under item byte 26.
        /// </summary>
        private void SendMidZoneMode(NcUf1MidZoneMode midZoneMode)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "SendMidZoneMode: Updating mid zone mode {0}", midZoneMode);

            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(26);
            xMessage.AddByte((byte)midZoneMode);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_MID_ZONE_MODE"),
                xMessage);
        }

        /// <summary>
        /// Encodes the select assign text in one of two ways. When the layer option is not MCU
        /// based, the text is ASCII encoded and sent at its full length. When it is MCU based, each
        /// character is looked up in s_supportedSelAssignChars, characters not in the table become
        /// 0, and the result is forced to exactly two bytes unless the text is exactly FADR.
        /// </summary>
        private void SendSelectAssignString(string selectAssignString, LayerOption layerOption)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "SendSelectAssignString: Updating select assign string");
            List<byte> selAssignString = new List<byte>();
            if (!layerOption.IsMcuBased())
            {
                // Encoding.ASCII replaces characters outside seven-bit ASCII with '?', so this
                // path sends one byte per character with no table lookup.
                selAssignString = Encoding.ASCII.GetBytes(selectAssignString.ToCharArray()).ToList();
            }
            else
            {
                for (int i = 0; i < selectAssignString.Length; ++i)
                {
                    // A character followed by a dot is merged with it. A supported character is
                    // sent as its table value plus one, and the extra i++ skips the dot. For
                    // example, for "A.B" with A mapped to x and B mapped to y, the bytes are x+1
                    // then y.
                    if ((i + 1) < selectAssignString.Length && selectAssignString[i + 1] == '.')
                    {
                        if (s_supportedSelAssignChars.ContainsKey(selectAssignString[i]))
                        {
                            selAssignString.Add((byte)(s_supportedSelAssignChars[selectAssignString[i]] + 1));
                            i++;
                        }
                        else
                        {
                            // An unsupported character before a dot becomes 0 and the dot is not
                            // skipped, so the next pass handles the dot as a character of its own.
                            selAssignString.Add(0);
                        }
                    }
                    else
                    {
                        // Characters not followed by a dot, including the last character, are sent
                        // as their table value, or as 0 when they are not in the table.
                        selAssignString.Add(s_supportedSelAssignChars.ContainsKey(selectAssignString[i]) ? s_supportedSelAssignChars[selectAssignString[i]] : (byte)0);
                    }
                }
            }

            // Only MCU-based text other than the exact, case-sensitive FADR is trimmed or padded
            // to two bytes. FADR keeps whatever length the mapping above produced.
            if (layerOption.IsMcuBased() && !selectAssignString.Equals("FADR", StringComparison.Ordinal))
            {
                if (selAssignString.Count > 2)
                {
                    // Longer results keep their first two bytes and drop the rest.
                    selAssignString = selAssignString.GetRange(0, 2);
                }
                else if (selAssignString.Count < 2)
                {
                    // If HUI based then pad with spaces otherwise pad with 0
                    byte paddingValue = layerOption.IsHuiBased() ? (byte)32 : (byte)0;
                    // When the padding is uneven, the odd pad byte goes in front. A single byte
                    // (diff 1) gets one pad before it and none after. An empty result (diff 2)
                    // gets one pad on each side.
                    int diff = 2 - selAssignString.Count;
                    int numPrePadding = diff % 2 == 1 ? (diff + 1) / 2 : diff / 2;

                    List<byte> paddedString = new List<byte>();
                    for (int j = 0; j < numPrePadding; j++)
                    {
                        paddedString.Add(paddingValue);
                    }
                    paddedString.AddRange(selAssignString);
                    selAssignString = paddedString;
                    // The remaining diff - numPrePadding pad bytes go after the text, so the
                    // result is exactly two bytes either way.
                    selAssignString.AddRange(Enumerable.Repeat(paddingValue, diff - numPrePadding).ToList());
                }
            }

            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(27);
            foreach (byte character in selAssignString)
            {
                xMessage.AddByte(character);
            }
            xMessage.End();

            m_priroraDevice.QueueForSend(
                "UF1LargeDisplay GOBJ_SEL_ASSIGN_STR",
                xMessage);
        }

        /// <summary>
        /// Sends the strings as fixed-width fields of MaxStringArrayDataLength bytes each. With
        /// eight entries the payload is eight times that constant, and entry k starts k times that
        /// length after item byte 28.
        /// </summary>
        private void SendStringArrayData(string[] stringData)
        {
            PriroraAssert.Assert(stringData.Length == 8,
                "Invalid number of string data entries for SendStringArrayData.");
            s_trace.TraceEvent(TraceEventType.Verbose, "SendStringArrayData: Updating string array data");

            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(28);

            foreach (string s in stringData)
            {
                string stringToSend = s;

                s_trace.TraceEvent(TraceEventType.Verbose, "SendStringArrayData: Updating string array {0}", stringToSend);
                // Entries that are too long are logged and cut with Truncate. Shorter ones are
                // right-padded with '\0', so every field ends up MaxStringArrayDataLength
                // characters long, which the assertion below checks.
                if (s.Length > MaxStringArrayDataLength)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "SendStringArrayData: '" + stringToSend + "' contained too many characters");
                    stringToSend = stringToSend.Truncate(MaxStringArrayDataLength);
                }

                if (stringToSend.Length < MaxStringArrayDataLength)
                {
                    stringToSend = stringToSend.PadRight(MaxStringArrayDataLength, '\0');
                }

                PriroraAssert.Assert(stringToSend.Length == MaxStringArrayDataLength, string.Format("SendStringArrayData has invalid length string '{0}', length {1}.", stringToSend, stringToSend.Length));
                foreach (char c in stringToSend)
                {
                    // Each '\0' pad character becomes a zero byte, and other characters keep only
                    // their low eight bits.
                    byte character = (byte)c;
                    xMessage.AddByte(character);
                }
            }
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_STR_ARRAY_DATA"),
                xMessage);
        }

        /// <summary>
        /// Sends the string array selection bitmask as one byte under item byte 29.
        /// </summary>
        private void SendStringArraySelect(byte stringArraySelectBitmask)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating string array select bitmask to {0}", stringArraySelectBitmask);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(29);
            xMessage.AddByte(stringArraySelectBitmask);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_STR_ARRAY_SEL"),
                xMessage);
        }

        /// <summary>
        /// Sends the string array active bitmask as one byte under item byte 30.
        /// </summary>
        private void SendStringArrayActive(byte stringArrayActiveBitmask)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating string array active bitmask to {0}", stringArrayActiveBitmask);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(30);
            xMessage.AddByte(stringArrayActiveBitmask);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_STR_ARRAY_ACTIVE"),
                xMessage);
        }

        /// <summary>
        /// The flag is sent as 255 for true and 0 for false. This differs from the 1/0 encoding
        /// that SendMidZoneHighlighted uses for its dim flag.
        /// </summary>
        private void SendSoloActive(bool isSoloActive)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating solo active to {0}", isSoloActive);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(32);
            xMessage.AddByte(isSoloActive ? (byte)255 : (byte)0);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_SOLO_ACTIVE"),
                xMessage);
        }

        /// <summary>
        /// Writes one byte per entry with no count check, so the payload length equals the array
        /// length instead of a fixed four.
        /// </summary>
        private void SendLowBarColourMode(NcUf1LowbarColourMode[] lowBarColourMode)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating low bar colour mode {0}", lowBarColourMode);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(33);
            foreach (NcUf1LowbarColourMode mode in lowBarColourMode)
            {
                xMessage.AddByte((byte)mode);
            }
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_LOWBAR_COLOUR_MODE "),
                xMessage);
        }

        /// <summary>
        /// The frame count is sent as a single byte, so it can range from 0 to 255.
        /// </summary>
        private void SendGraphPersistence(byte numFrames)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating graph persistence to {0} frames", numFrames);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(35);
            xMessage.AddByte(numFrames);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_GRAPH_PERSIST_FS "),
                xMessage);
        }

        /// <summary>
        /// Sends the highlighted band as one byte cast from MeterPluginRtaSelectedBand under item
        /// byte 36.
        /// </summary>
        private void SendGraphHighlightIndex(MeterPluginRtaSelectedBand highlightIndex)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating graph highlight index to {0}", highlightIndex);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(36);
            xMessage.AddByte((byte)highlightIndex);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_GRAPH_HIGHLIGHT  "),
                xMessage);
        }

        /// <summary>
        /// Writes the left value first, then the right. The peak and peak hold senders below use
        /// the same two-byte layout under item bytes 38 and 39.
        /// </summary>
        private void SendMeterRmsData(byte leftMeter, byte rightMeter)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating rms meters to left/mono {0} right {1}", leftMeter, rightMeter);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(37);
            xMessage.AddByte(leftMeter);
            xMessage.AddByte(rightMeter);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_MTR_RMS_DATA"),
                xMessage);
        }

        /// <summary>
        /// Uses the same two-byte left-then-right layout as SendMeterRmsData, under item byte 38.
        /// </summary>
        private void SendMeterPeakData(byte leftMeter, byte rightMeter)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating meter peaks to left/mono {0} right {1}", leftMeter, rightMeter);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(38);
            xMessage.AddByte(leftMeter);
            xMessage.AddByte(rightMeter);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_MTR_PEAK_DATA"),
                xMessage);
        }

        /// <summary>
        /// Uses the same two-byte left-then-right layout as SendMeterRmsData, under item byte 39.
        /// </summary>
        private void SendMeterPeakHoldData(byte leftMeter, byte rightMeter)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating peak hold meters to left/mono {0} right {1}", leftMeter, rightMeter);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(39);
            xMessage.AddByte(leftMeter);
            xMessage.AddByte(rightMeter);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_MTR_PEAK_HOLD"),
                xMessage);
        }

        /// <summary>
        /// Sends the overload bitmask unchanged as one byte under item byte 40.
        /// </summary>
        private void SendMeterOverload(byte overloadBitmask)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating meter overload to {0}", overloadBitmask);
            TxMessage xMessage = TxMessage.Allocate(103);
            xMessage.AddByte(1);
            xMessage.AddByte(40);
            xMessage.AddByte(overloadBitmask);
            xMessage.End();

            m_priroraDevice.QueueForSend(
                string.Format("UF1LargeDisplay GOBJ_MTR_OVERLOAD"),
                xMessage);
        }
    }
}
