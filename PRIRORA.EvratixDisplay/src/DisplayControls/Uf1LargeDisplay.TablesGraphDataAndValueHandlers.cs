/*
 * Sets up the static lookup tables and meter ranges for the large UF1 display, builds device
 * messages from display values, and routes value-change events into per-field state. Every Send
 * method frames its message the same way: allocate, a leading 1, a graphics object id, the
 * payload, then End. The message is then queued on m_priroraDevice rather than written directly.
 * RTA and EQ graph data are split into numbered GobjGraphData packets, queued from the highest
 * number down to 0, and only packet 0 carries an extra header byte. The On... handlers pass each
 * field's DefaultInfo value to a shared updater, along with refs into CurrentInfo and UpdateInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.NucleusXGraphics;
using PRIRORA.Severity;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public partial class Uf1LargeDisplay : QuanoViaControl<Uf1LargeDisplayUpdateInfo, Uf1LargeDisplayLatestValues>
    {
        /// <summary>
        /// Shared by every instance of the display, and created with SourceLevels.Warning while
        /// each Send method below logs at Verbose.
        /// </summary>
        private static readonly SeverityTraceSource
            s_trace = new SeverityTraceSource(
                nameof(Uf1LargeDisplay), System.Diagnostics.SourceLevels.Warning);

        /// <summary>
        /// Runs once before first use of the type and fills every static table and meter
        /// description that the display reads later.
        /// </summary>
        static Uf1LargeDisplay()
        {
            // Keys are strings, so a digit followed by a dot has its own entry with its own byte,
            // separate from the bare digit. Only space, minus and the ten digits (with or without
            // a dot) are present, so any other character has no entry here.
            s_supportedTimecodeChars = new Dictionary<string, byte>
            {
                { " ", 0x00 },
                { "-", 0x80 },
                { "0", 0x7E }, { "0.", 0x7F },
                { "1", 0x0C }, { "1.", 0x0D },
                { "2", 0xB6 }, { "2.", 0xB7 },
                { "3", 0x9E }, { "3.", 0x9F },
                { "4", 0xCC }, { "4.", 0xCD },
                { "5", 0xDA }, { "5.", 0xDB },
                { "6", 0xFA }, { "6.", 0xFB },
                { "7", 0x0E }, { "7.", 0x0F },
                { "8", 0xFE }, { "8.", 0xFF },
                { "9", 0xCE }, { "9.", 0xCF },
            };

            // The segment levels come from BuildChannelDynamicsMeterSegmentLevels, given five
            // level thresholds, a 0 and four fractional steps.
            s_channelDynamicsMeterInfo = new MeterInfo()
            {
                Name = "LCD ChanStrip Dynamics",
                Segments = BuildChannelDynamicsMeterSegmentLevels(
                    new double[] { -20, -14, -10, -6, -3 },
                    0,
                    new double[] { 0.225d, 0.450d, 0.675d, 0.900d })
            };

            // Each MeterInfo here holds a two-element Segments array: the lower bound first, the
            // upper bound second.
            s_rtaMinMaxMeterInfo = new MeterInfo()
            {
                Name = "UF1 Large screen Vu meter",
                Segments = new double[] { -120, 0 },
            };

            s_vuMinMaxMeterInfo = new MeterInfo()
            {
                Name = "UF1 Large screen Vu meter",
                Segments = new double[] { -20, 3 },
            };

            // The text variants keep the upper bound of their bar or meter partner but widen the
            // lower bound to -120 where the two differ; for example, VU is -20..3 for the meter
            // and -120..120 for the text.
            s_vuMinMaxMeterTextInfo = new MeterInfo()
            {
                Name = "UF1 Large screen Vu meter text",
                Segments = new double[] { -120, 120 },
            };

            s_ppmMinMaxMeterInfo = new MeterInfo()
            {
                Name = "UF1 Large screen Ppm meter",
                Segments = new double[] { 0, 30 },
            };

            s_ppmMinMaxMeterTextInfo = new MeterInfo()
            {
                Name = "UF1 Large screen Ppm meter text",
                Segments = new double[] { 0, 30 },
            };

            s_barMinMaxMeterInfo = new MeterInfo()
            {
                Name = "UF1 Large screen bar meter",
                Segments = new double[] { -120, 0 },
            };

            // The three K-system bar ranges share a -24 lower bound, and their upper bounds are
            // 12, 14 and 20, matching the upper bound of their text ranges.
            s_barK12SystemMinMaxMeterInfo = new MeterInfo()
            {
                Name = "UF1 Large screen k12 bar meter",
                Segments = new double[] { -24, 12 },
            };

            s_barK12SystemMinMaxMeterTextInfo = new MeterInfo()
            {
                Name = "UF1 Large screen k12 text meter",
                Segments = new double[] { -120, 12 },
            };

            s_barK14SystemMinMaxMeterInfo = new MeterInfo()
            {
                Name = "UF1 Large screen k14 bar meter",
                Segments = new double[] { -24, 14 },
            };

            s_barK14SystemMinMaxMeterTextInfo = new MeterInfo()
            {
                Name = "UF1 Large screen k14 text meter",
                Segments = new double[] { -120, 14 },
            };

            s_barK20SystemMinMaxMeterInfo = new MeterInfo()
            {
                Name = "UF1 Large screen k20 bar meter",
                Segments = new double[] { -24, 20 },
            };

            s_barK20SystemMinMaxMeterTextInfo = new MeterInfo()
            {
                Name = "UF1 Large screen k20 text meter",
                Segments = new double[] { -120, 20 },
            };

            // Symmetric range from -1 to 1, unlike the dB-style ranges above.
            s_normalisedMinMaxMeterInfo = new MeterInfo()
            {
                Name = "UF1 Large screen normalised meter",
                Segments = new double[] { -1, 1 },
            };

            // Each range array holds the same MeterInfo instance twice, so both entries share one
            // object and one Segments array.
            s_vuMeterRangeInfos = new[] { s_vuMinMaxMeterInfo, s_vuMinMaxMeterInfo };
            s_vuMeterTextRangeInfos = new[]{ s_vuMinMaxMeterTextInfo, s_vuMinMaxMeterTextInfo };
            s_ppmMeterRangeInfos = new[] { s_ppmMinMaxMeterInfo, s_ppmMinMaxMeterInfo };
            s_ppmMeterTextRangeInfos = new[]{ s_ppmMinMaxMeterTextInfo, s_ppmMinMaxMeterTextInfo };
            s_barMeterRangeInfos = new[] { s_barMinMaxMeterInfo, s_barMinMaxMeterInfo };
            s_barMeterK12SystemRangeInfos = new[] { s_barK12SystemMinMaxMeterInfo, s_barK12SystemMinMaxMeterInfo };
            s_barMeterK12SystemTextRangeInfos = new[]{ s_barK12SystemMinMaxMeterTextInfo, s_barK12SystemMinMaxMeterTextInfo };
            s_barMeterK14SystemRangeInfos = new[] { s_barK14SystemMinMaxMeterInfo, s_barK14SystemMinMaxMeterInfo };
            s_barMeterK14SystemTextRangeInfos = new[]{ s_barK14SystemMinMaxMeterTextInfo, s_barK14SystemMinMaxMeterTextInfo };
            s_barMeterK20SystemRangeInfos = new[] { s_barK20SystemMinMaxMeterInfo, s_barK20SystemMinMaxMeterInfo };
            s_barMeterK20SystemTextRangeInfos = new[]{ s_barK20SystemMinMaxMeterTextInfo, s_barK20SystemMinMaxMeterTextInfo };

            // Breakpoint pairs with x ascending and a byte y; the PPM table runs from x 0..7.5 to
            // y 0..180, in steps of 26 to 28 above x 1.
            s_ppmMeterLerp = new[]
            {
                (x: 0.0d,   y: (byte)0),
                (x: 1.0d,   y: (byte)10),
                (x: 2.0d,   y: (byte)36),
                (x: 3.0d,   y: (byte)62),
                (x: 4.0d,   y: (byte)90),
                (x: 5.0d,   y: (byte)118),
                (x: 6.0d,   y: (byte)146),
                (x: 7.0d,   y: (byte)174),
                (x: 7.5d,   y: (byte)180),
            };

            // VU breakpoints run from -30 to 3 and end at 180, with x 0 at 135; from -3 upward
            // each 1 unit of x adds 15 to y.
            s_vuMeterLerp = new[]
            {
                (x: -30d,   y: (byte)0),
                (x: -20d,   y: (byte)5),
                (x: -10d,   y: (byte)26),
                (x: -7d,    y: (byte)46),
                (x: -5d,    y: (byte)66),
                (x: -3d,    y: (byte)90),
                (x: -2d,    y: (byte)105),
                (x: -1d,    y: (byte)120),
                (x: 0d,     y: (byte)135),
                (x: 1d,     y: (byte)150),
                (x: 2d,     y: (byte)165),
                (x: 3d,     y: (byte)180)
            };

            // Runs -120..0 onto 0..200, with most breakpoints packed between -60 and 0.
            s_nonLinearMeterLerp = new[]
            {
                (x: -120d,  y: (byte)0),
                (x: -60d,   y: (byte)22),
                (x: -40d,   y: (byte)49),
                (x: -30d,   y: (byte)78),
                (x: -20d,   y: (byte)108),
                (x: -10d,   y: (byte)146),
                (x: -5d,    y: (byte)173),
                (x: 0d,     y: (byte)200)
            };

            // Reuses the y values 22, 49, 78, 108 and 146 of the table above, each at half its x
            // (-60 becomes -30, -10 becomes -5). It has no point matching -5/173, so the last step
            // goes from -5/146 straight to 0/200.
            s_nonLinearX2MeterLerp = new[]
            {
                (x: -120d,  y: (byte)0),
                (x: -30d,   y: (byte)22),
                (x: -20d,   y: (byte)49),
                (x: -15d,   y: (byte)78),
                (x: -10d,   y: (byte)108),
                (x: -5d,    y: (byte)146),
                (x: 0d,     y: (byte)200)
            };

            // Two-point tables describe a single straight segment: here 50 units of x span 200 in
            // y, so -25 sits at 100.
            s_linearMeterLerp = new[]
            {
                (x: -50d,   y: (byte)0),
                (x: 0d,     y: (byte)200)
            };

            // Half the x span of the linear table, so -12.5 sits at 100.
            s_linearX2MeterLerp = new[]
            {
                (x: -25d,   y: (byte)0),
                (x: 0d,     y: (byte)200)
            };

            // The K-system tables share x -24 at y 0 and reach y 200 at their own top of 12, 14 or
            // 20; in the K12 table, 36 units span 200, so 0 sits at about 133.
            s_k12MeterLerp = new[]
            {
                (x: -24d,   y: (byte)0),
                (x: 12d,    y: (byte)200)
            };

            s_k14MeterLerp = new[]
            {
                (x: -24d,   y: (byte)0),
                (x: 14d,   y: (byte)200)
            };

            s_k20MeterLerp = new[]
            {
                (x: -24d,   y: (byte)0),
                (x: 20d,    y: (byte)200)
            };

            // Maps single characters to one byte each. Several keys share a byte, such as '@', '!'
            // and ':', or 'S', '$' and '5'. Space and lower-case letters have no entry.
            s_supportedSelAssignChars = new Dictionary<char, byte>
            {
                { '@', 0x00 }, { 'P', 0xE6 }, { '0', 0x7E }, { 'A', 0xEE }, { 'Q', 0xCE }, { '!', 0x00 },
                { '1', 0x0C }, { 'B', 0xF8 }, { 'R', 0xA0 }, { '"', 0x44 }, { '2', 0xB6 }, { 'C', 0x72 },
                { 'S', 0xDA }, { '#', 0xC6 }, { '3', 0x9E }, { 'D', 0xBC }, { 'T', 0xF0 }, { '$', 0xDA },
                { '4', 0xCC }, { 'E', 0xF2 }, { 'U', 0x38 }, { '%', 0xE6 }, { '5', 0xDA }, { 'F', 0xE2 },
                { 'V', 0xE4 }, { '&', 0xBE }, { '6', 0xFA }, { 'G', 0x7A }, { 'W', 0x7C }, { '\'',  0x40 },
                { '7', 0x0E }, { 'H', 0xE8 }, { 'X', 0xEC }, { '(', 0x72 }, { '8', 0xFE }, { 'I', 0x0C },
                { 'Y', 0xDC }, { ')', 0x1E }, { '9', 0xDE }, { 'J', 0x3C }, { 'Z', 0xB6 }, { '*', 0xC6 },
                { ':', 0x00 }, { 'K', 0xE0 }, { '[', 0x72 }, { '+', 0x8C }, { ';', 0x22 }, { 'L', 0x70 },
                { '\\', 0xC8 }, { ',', 0x20 }, { '<', 0x8C }, { 'M', 0x6E }, { ']', 0x1E }, { '-', 0x80 },
                { '=', 0x90 }, { 'N', 0xA8 }, { '^', 0x46 }, { '.', 0x10 }, { '>', 0xE0 }, { 'O', 0xB8 },
                { '_', 0x10 }, { '/', 0xA4 }, { '?', 0xA6 },
            };
        }

        /// <summary>
        /// Queues one message setting the low zone arrows object to the given bitmask byte, with no
        /// checking of its bits.
        /// </summary>
        private void SendLowZoneArrows(byte lowzoneBitmask)
        {
            s_trace.TraceEvent(
                System.Diagnostics.TraceEventType.Verbose,
                "Updating low zone arrows bit field to {0}",
                lowzoneBitmask);

            // object gobjLowzoneArrows: Option for display of low zone indicator arrows at edges of display.
            var msg = TempestSerialProtocol.TxMessage.Allocate(103);
            // Every message in this file starts with 1 and then the graphics object id, and the
            // payload follows.
            msg.AddByte(1);
            msg.AddByte((byte)NcUf1GraphicsObjectId.GobjLowzoneArrows);
            msg.AddByte(lowzoneBitmask);
            msg.End();
            m_priroraDevice.QueueForSend("UF1LargeDisplay GOBJ_LOWZONE_ARROWS", msg, false);
        }

        /// <summary>
        /// Queues one message carrying the scrollbar position byte as given; nothing here limits it
        /// to a percentage range.
        /// </summary>
        private void SendScrollPosition(byte scrollPercentage)
        {
            s_trace.TraceEvent(
                System.Diagnostics.TraceEventType.Verbose,
                0,
                "Sending scroll position {0}",
                scrollPercentage);

            // object gobjScrollbarPos: Position of the scrollbar.
            var msg = TempestSerialProtocol.TxMessage.Allocate(103);
            msg.AddByte(1);
            msg.AddByte((byte)NcUf1GraphicsObjectId.GobjScrollbarPos);
            msg.AddByte(scrollPercentage);
            msg.End();
            m_priroraDevice.QueueForSend("UF1LargeDisplay GOBJ_SCROLLBAR_POS", msg, false);
        }

        /// <summary>
        /// Byte overload: upper limit is written before lower limit, the same order as the overload
        /// that takes RTA scales.
        /// </summary>
        private void SendMeterRange(byte upperLimit, byte lowerLimit)
        {
            s_trace.TraceEvent(
                System.Diagnostics.TraceEventType.Verbose,
                "Updating meter range to upper: {0}, lower {1}",
                upperLimit,
                lowerLimit);

            // object gobjSetMtrRange: Option to change range of meters.
            var msg = TempestSerialProtocol.TxMessage.Allocate(103);
            msg.AddByte(1);
            msg.AddByte((byte)NcUf1GraphicsObjectId.GobjSetMeterRange);
            msg.AddByte(upperLimit);
            msg.AddByte(lowerLimit);
            msg.End();
            m_priroraDevice.QueueForSend("UF1LargeDisplay GOBJ_SET_MTR_RANGE", msg, false);
        }

        /// <summary>
        /// Converts each RTA band byte to a bar height from 0 to 200 within the top/bottom scale,
        /// then sends the bands split over numbered packets.
        /// </summary>
        private void SendRtaGraphData(
          IReadOnlyList<byte> rtaMeters,
          MeterPluginRtaScaleTop m_rtaTopScale,
          MeterPluginRtaScaleBottom m_rtaBottomScale)
        {
            // One output byte per input band, so the packet layout below depends only on
            // rtaMeters.Count.
            byte[] meterData = new byte[rtaMeters.Count];
            // Zero when top and bottom are equal; the clamps below only catch values outside the
            // scale, so an in-range value would then divide by zero.
            int availableScale = m_rtaTopScale.AsInt() - m_rtaBottomScale.AsInt();
            int rtaTopScale = m_rtaTopScale.AsInt();
            int rtaBottomScale = m_rtaBottomScale.AsInt();
            for (int i = 0; i < meterData.Length; i++)
            {
                // Input bytes are non-negative, so the negated value is zero or below; values
                // above the top get Uf1MaxEQScaleValue and values below the bottom get 0.
                if (-rtaMeters[i] > rtaTopScale)
                    meterData[i] = Uf1MaxEQScaleValue;
                else if (-rtaMeters[i] < rtaBottomScale)
                    meterData[i] = 0;
                else
                {
                    // Example: if top gave 0 and bottom -60, a band byte of 30 passes both clamps,
                    // percentage is 1 - 30/60 = 0.5, and the byte sent is 100.
                    double percentageOfBar = 1d - (rtaMeters[i] + rtaTopScale) / (float)availableScale;
                    meterData[i] = (byte)(percentageOfBar * 200d);
                }
            }

            // Each packet holds up to 250 bytes, and packet 0 spends one of them on its header
            // byte.
            int bandCountPerPacket = 250;
            // The extra 1 counts that header byte, so 250 bands need 251 slots and spill into a
            // second packet.
            int totalNumberOfBytesIncludingHeadersToSend = meterData.Length + 1;
            float packetsModulus = (totalNumberOfBytesIncludingHeadersToSend / (float)bandCountPerPacket);
            // Highest packet index, not a count: 251 slots gives ceil(1.004) - 1 = 1, so packets 1
            // and 0 are sent; with no bands it is 0.
            byte numberOfPackets = (byte)(Math.Ceiling(packetsModulus) - 1);
            // With 251 slots this is 1, so the highest packet carries a single band; 0 means the
            // last packet is full.
            byte remainingChannelsInLastPacket = (byte)(totalNumberOfBytesIncludingHeadersToSend % bandCountPerPacket);
            // Packets go out from the highest index down, so packet 0, with its header, is queued
            // last.
            for (int packetNumber = numberOfPackets; packetNumber >= 0; packetNumber--)
            {
                // Packet n starts at band n*250 - 1, one earlier than a plain split, because
                // packet 0 gives up a slot to its header.
                int bandSkip = (packetNumber * bandCountPerPacket) - 1;
                // Only the highest packet can be short; when the remainder is 0 it also takes a
                // full 250.
                int sectionBands = remainingChannelsInLastPacket != 0 && packetNumber == numberOfPackets
                    ? remainingChannelsInLastPacket
                    : bandCountPerPacket;

                var msg = TempestSerialProtocol.TxMessage.Allocate(103);
                msg.AddByte(1);
                msg.AddByte((byte)NcUf1GraphicsObjectId.GobjGraphData);
                msg.AddByte((byte)packetNumber);

                // Packet 0 adds a header byte of 3 and then shifts its window to start at band 0
                // with one band fewer. For 250 bands, packet 0 carries bands 0..248 and packet 1
                // carries band 249.
                if (packetNumber == 0)
                {
                    msg.AddByte(3);
                    bandSkip += 1;
                    sectionBands -= 1;
                }

                // Skip and Take bound the slice, so a window that runs past the end just yields
                // fewer bytes.
                msg.AddBuffer(
                    meterData
                        .Skip(bandSkip)
                        .Take(sectionBands)
                        .ToArray()
                    );
                msg.End();
                m_priroraDevice.QueueForSend($"UF1LargeDisplay GOBJ_GRAPH_DATA {packetNumber}", msg, false);
            }
        }

        /// <summary>
        /// Resamples and scales the EQ curve into 0..Uf1MaxEQScaleValue and then sends it with the
        /// same packet split as the RTA data.
        /// </summary>
        private void SendEQGraphData(IReadOnlyList<float> graphData, EQGraphScaleData eqCurveData)
        {
            s_trace.TraceEvent(
                System.Diagnostics.TraceEventType.Verbose,
                "Sending Graph Data.");

            IReadOnlyList<int> mappedRange;
            // Needs at least two points, both X positions and both dB values, and distinct X
            // positions. If any of these fail, a flat placeholder curve is sent instead.
            if (graphData.Count > 1
                && !eqCurveData.MinXPos.Equals(eqCurveData.MaxXPos)
                && eqCurveData.MinDbVal.HasValue
                && eqCurveData.MaxDbVal.HasValue
                && eqCurveData.MinXPos.HasValue
                && eqCurveData.MaxXPos.HasValue)
            {
                // Converts the floats to doubles before the CurveUtils calls.
                var rawValues = CurveUtils.FloatsToDoublesList(graphData);

                // Called with the curve's X span, a target span of 20 to 20000 and 250 as the
                // point count.
                var resizedRawValues = CurveUtils.ResizeEQCurveData(
                    eqCurveData.MinXPos.Value, eqCurveData.MaxXPos.Value, 20, 20000, rawValues, 250);

                // Maps the dB span onto 0..Uf1MaxEQScaleValue, giving ints that are later cast to
                // bytes.
                var rangedRawValues = CurveUtils.ScaleValues(
                    eqCurveData.MinDbVal.Value, eqCurveData.MaxDbVal.Value, 0, Uf1MaxEQScaleValue, resizedRawValues);

                mappedRange = rangedRawValues;
            }
            else
            {
                // The fallback is 250 copies of ScrollbarMaxPercentage, so the packet layout
                // matches a resampled curve.
                mappedRange = Enumerable.Repeat(ScrollbarMaxPercentage, 250).ToList();
            }

            // Counts the header slot that packet 0 takes; 250 values give 251.
            int expectedNumberOfNonHeaderEntries = mappedRange.Count + 1;

            int numSectionsProgramStripPerUpdate = 1;

            int bandStringLength = 250;

            // Highest packet index: ceil(251 / 250) - 1 = 1, so packets 1 and 0 are sent.
            var numSectionsProgramStrip = Math.Ceiling(expectedNumberOfNonHeaderEntries / (float)bandStringLength) - numSectionsProgramStripPerUpdate;

            for (
                int packetNum = (int)numSectionsProgramStrip;
                packetNum >= 0;
                packetNum--)
            {
                // Same offset rule as the RTA split: packet n starts at n*250 - 1, and packet 0
                // corrects its start below.
                int dataStartPosition = (packetNum * bandStringLength) - 1;
                // 251 % 250 = 1, so packet 1 holds one value; a remainder of 0 gives the highest
                // packet a full 250.
                int remainingBytesInLastPacket = (expectedNumberOfNonHeaderEntries % bandStringLength);

                int stringLength =
                    remainingBytesInLastPacket != 0
                    && packetNum == (int)numSectionsProgramStrip
                    ? remainingBytesInLastPacket
                    : bandStringLength;

                var msg = TempestSerialProtocol.TxMessage.Allocate(103);
                msg.AddByte(1);
                msg.AddByte((byte)NcUf1GraphicsObjectId.GobjGraphData);
                msg.AddByte((byte)packetNum);

                // Packet 0 writes the header byte 1 and then sends values from 0 with one fewer.
                // With 250 values, packet 0 carries 0..248 and packet 1 carries 249.
                if (packetNum == 0)
                {
                    msg.AddByte((byte)numSectionsProgramStripPerUpdate);
                    dataStartPosition += numSectionsProgramStripPerUpdate;
                    stringLength -= numSectionsProgramStripPerUpdate;
                }

                // Takes at most stringLength values starting at dataStartPosition; the last window
                // may be shorter.
                int[] sectionRangeData =
                    mappedRange
                    .Skip(dataStartPosition)
                    .Take(stringLength)
                    .ToArray();

                // Each int is written as one byte through an unchecked cast.
                foreach (var element in sectionRangeData)
                    msg.AddByte((byte)element);

                msg.End();
                m_priroraDevice.QueueForSend($"UF1LargeDisplay GOBJ_GRAPH_DATA {packetNum}", msg, false);
            }
        }

        /// <summary>
        /// Scale overload: writes the absolute value of each scale as one byte; for example, a
        /// scale whose AsInt is -90 is sent as 90.
        /// </summary>
        private void SendMeterRange(MeterPluginRtaScaleTop topScale, MeterPluginRtaScaleBottom bottomScale)
        {
            s_trace.TraceEvent(
                        System.Diagnostics.TraceEventType.Verbose,
                        $"Updating graph scale to {topScale} -> {bottomScale}");

            var msg = TempestSerialProtocol.TxMessage.Allocate(103);
            msg.AddByte(1);
            msg.AddByte((byte)NcUf1GraphicsObjectId.GobjSetMeterRange);
            // Upper limit goes first, as in the byte overload above.
            msg.AddByte((byte)Math.Abs(topScale.AsInt()));
            msg.AddByte((byte)Math.Abs(bottomScale.AsInt()));
            msg.End();

            m_priroraDevice.QueueForSend("UF1LargeDisplay GOBJ_SET_MTR_RANGE", msg, false);
        }

        /// <summary>
        /// Each handler names its field and passes the event args, the field's value from
        /// DefaultInfo, and refs to the matching CurrentInfo and UpdateInfo fields, so the shared
        /// updater can write both in place. The label passed here is "LayoutOption", while the
        /// handler and its fields are named layer option.
        /// </summary>
        private void OnLayerOptionChanged(object sender, ValueEventArgs e) => this.UpdateEnumFromEnumValueEventArgs<LayerOption>("LayoutOption", e, DefaultInfo.m_layerOption, ref CurrentInfo.m_layerOption, ref UpdateInfo.m_layerOption);
        private void OnDawDisconnectedChanged(object sender, ValueEventArgs e) => UpdateBoolFromLedOrBoolArgs("DawDisconnected", e, DefaultInfo.m_dawDisconnected, ref CurrentInfo.m_dawDisconnected, ref UpdateInfo.m_dawDisconnected);
        private void OnIdentifyTileChanged(object sender, ValueEventArgs e) => UpdateBoolFromLedOrBoolArgs("IdentifyTile", e, DefaultInfo.m_identifyActive, ref CurrentInfo.m_identifyActive, ref UpdateInfo.m_identifyActive);
        private void OnLayerSelectChanged(object sender, ValueEventArgs e) => UpdateBoolFromLedOrBoolArgs("LayerSelect", e, DefaultInfo.m_layerSelectActive, ref CurrentInfo.m_layerSelectActive, ref UpdateInfo.m_layerSelectActive);
        private void OnMeterPluginModeChanged(object sender, ValueEventArgs e) => UpdateBoolFromLedOrBoolArgs("MeterPluginMode", e, DefaultInfo.m_meterPluginModeActive, ref CurrentInfo.m_meterPluginModeActive, ref UpdateInfo.m_meterPluginModeActive);
        private void OnHuiLayoutSubModeChanged(object sender, ValueEventArgs e) => this.UpdateEnumFromEnumValueEventArgs<NcGraphicsHuiLayoutSubMode>("HuiLayoutSubMode", e, DefaultInfo.m_huiLayoutSubMode, ref CurrentInfo.m_huiLayoutSubMode, ref UpdateInfo.m_huiLayoutSubMode);
        private void OnMcuLayoutSubModeChanged(object sender, ValueEventArgs e) => this.UpdateEnumFromEnumValueEventArgs<NcGraphicsMcuLayoutSubMode>("McuLayoutSubMode", e, DefaultInfo.m_mcuLayoutSubMode, ref CurrentInfo.m_mcuLayoutSubMode, ref UpdateInfo.m_mcuLayoutSubMode);
        private void OnPluginLayoutSubModeChanged(object sender, ValueEventArgs e) => this.UpdateEnumFromEnumValueEventArgs<NcGraphicsPluginLayoutSubMode>("PluginLayoutSubMode", e, DefaultInfo.m_pluginLayoutSubMode, ref CurrentInfo.m_pluginLayoutSubMode, ref UpdateInfo.m_pluginLayoutSubMode);
        private void OnMeterPluginLayoutSubModeChanged(object sender, ValueEventArgs e) => this.UpdateEnumFromEnumValueEventArgs<NcGraphicsMeterPluginLayoutSubMode>("MeterPluginLayoutSubMode", e, DefaultInfo.m_meterPluginLayoutSubMode, ref CurrentInfo.m_meterPluginLayoutSubMode, ref UpdateInfo.m_meterPluginLayoutSubMode);
        private void OnTopModeChanged(object sender, ValueEventArgs e) => this.UpdateEnumFromEnumValueEventArgs<NcGraphicsTopMode>("TopMode", e, DefaultInfo.m_topMode, ref CurrentInfo.m_topMode, ref UpdateInfo.m_topMode);
        /// <summary>
        /// Unlike the other handlers, timecode also passes the number 10 to TimecodeUpdated.
        /// </summary>
        private void OnTimecodeChanged(object sender, ValueEventArgs e) => TimecodeUpdated("Timecode", e, DefaultInfo.m_timecodeSegmentDigits, ref CurrentInfo.m_timecodeSegmentDigits, ref UpdateInfo.m_timecodeSegmentDigits, 10);
        private void OnTimecodeModeChanged(object sender, ValueEventArgs e) => this.UpdateEnumFromEnumValueEventArgs<TileObjectDisplayMode>("TimecodeMode", e, DefaultInfo.m_timecodeMode, ref CurrentInfo.m_timecodeMode, ref UpdateInfo.m_timecodeMode);
        private void OnMidZoneModeChanged(object sender, ValueEventArgs e) => this.UpdateEnumFromEnumValueEventArgs<NcUf1MidZoneMode>("MidZoneMode", e, DefaultInfo.m_midZoneMode, ref CurrentInfo.m_midZoneMode, ref UpdateInfo.m_midZoneMode);
        private void OnMidZoneMeterMinMaxChanged(object sender, ValueEventArgs e) => UpdateMidZoneMeterMinMaxValues(e);
        private void OnConvertTopStringsUpperCaseChanged(object sender, ValueEventArgs e) => UpdateBoolFromLedOrBoolArgs("ConvertTopStringsUpperCase", e, DefaultInfo.m_convertTopStringValuesToUpperCase, ref CurrentInfo.m_convertTopStringValuesToUpperCase, ref UpdateInfo.m_convertTopStringValuesToUpperCase);
        private void OnSoloActiveChanged(object sender, ValueEventArgs e) => UpdateBoolFromLedOrBoolArgs("SoloActive", e, DefaultInfo.m_soloActive, ref CurrentInfo.m_soloActive, ref UpdateInfo.m_soloActive);
        /// <summary>
        /// The last argument, false, goes to UpdateStringFromTextArgs together with the
        /// select/assign string fields.
        /// </summary>
        private void OnSelAssignStringChanged(object sender, ValueEventArgs e) => UpdateStringFromTextArgs("SelAssignStr", e, DefaultInfo.m_selectAssignString, ref CurrentInfo.m_selectAssignString, ref UpdateInfo.m_selectAssignString, false);
        private void OnDigitalMetersTruePeakChanged(object sender, ValueEventArgs e) => UpdateBoolFromLedOrBoolArgs("DigitalMetersTruePeak", e, DefaultInfo.m_digitalMetersTruePeak, ref CurrentInfo.m_digitalMetersTruePeak, ref UpdateInfo.m_digitalMetersTruePeak);
        /// <summary>
        /// Unlike the others, this handler takes PrepareEventArgs. It fills the EQ scale data that
        /// SendEQGraphData checks before choosing the resampled curve over the placeholder.
        /// </summary>
        private void OnEQCurvePrepared(object sender, PrepareEventArgs e) => EQCurvePrepared("EQCurve", e, DefaultInfo.m_eqScaleData, ref CurrentInfo.m_eqScaleData, ref UpdateInfo.m_eqScaleData);
        /// <summary>
        /// Uses the same "EQCurve" label as the prepare handler but updates the EQ graph data
        /// fields instead of the scale data.
        /// </summary>
        private void OnEQGraphDataChanged(object sender, ValueEventArgs e) => EQGraphDataDisplayChanged("EQCurve", e, DefaultInfo.m_eqGraphData, ref CurrentInfo.m_eqGraphData, ref UpdateInfo.m_eqGraphData);
        /// <summary>
        /// The top and bottom RTA scales are updated separately; SendRtaGraphData and the scale
        /// overload of SendMeterRange read both.
        /// </summary>
        private void OnRtaScaleTopChanged(object sender, ValueEventArgs e) => this.UpdateEnumFromEnumValueEventArgs<MeterPluginRtaScaleTop>("RtaScaleTop", e, DefaultInfo.m_rtaTopScale, ref CurrentInfo.m_rtaTopScale, ref UpdateInfo.m_rtaTopScale);
        private void OnRtaScaleBottomChanged(object sender, ValueEventArgs e) => this.UpdateEnumFromEnumValueEventArgs<MeterPluginRtaScaleBottom>("RtaScaleBottom", e, DefaultInfo.m_rtaBottomScale, ref CurrentInfo.m_rtaBottomScale, ref UpdateInfo.m_rtaBottomScale);
        private void OnRtaSelectedBandChanged(object sender, ValueEventArgs e) => this.UpdateEnumFromEnumValueEventArgs<MeterPluginRtaSelectedBand>("RtaSelectedBand", e, DefaultInfo.m_rtaSelectedBand, ref CurrentInfo.m_rtaSelectedBand, ref UpdateInfo.m_rtaSelectedBand);
        private void OnRtaPeakHoldChanged(object sender, ValueEventArgs e) => this.UpdateEnumFromEnumValueEventArgs<MeterPluginRtaPeakHold>("RtaPeakHold", e, DefaultInfo.m_rtaMeterPeakHold, ref CurrentInfo.m_rtaMeterPeakHold, ref UpdateInfo.m_rtaMeterPeakHold);
    }
}
