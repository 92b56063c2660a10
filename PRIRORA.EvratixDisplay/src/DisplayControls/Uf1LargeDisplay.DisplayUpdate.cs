/*
 * Turns queued display updates into graphics-protocol messages for a large side display, and sends
 * only the parts each update touches. DoDisplayUpdate first merges the update's nullable fields
 * into the persistent latest-values object. It then raises local flags wherever a change means a
 * group of values must be resent, and calls the Send helpers with the merged state. In test mode
 * it returns early and draws a border and encoder bars directly instead. SendGraphicsLayoutMode
 * picks one layout from a fixed priority order. SendLissajousGraphData packs brightness nibbles
 * and splits them into 250-byte packets, queued from the last block down to block 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.NetworkTypes.Enums.NucleusXGraphics;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public partial class Uf1LargeDisplay : QuanoViaControl<Uf1LargeDisplayUpdateInfo, Uf1LargeDisplayLatestValues>
    {
        /// <summary>
        /// Merges the test-mode encoder values and colours, then redraws only the bars whose value
        /// or colour came in this update. Each redrawn bar uses the merged pair, so a colour-only
        /// update repaints with the previous value.
        /// </summary>
        private void DoTestModeDisplayUpdate(Uf1LargeDisplayUpdateInfo updateInfo, Uf1LargeDisplayLatestValues latestValues)
        {
            // A null field in the update keeps the stored value, so each update only has to carry
            // what changed. The same pattern is used for every merged field below.
            latestValues.TestChannelEncoderValue = updateInfo.m_testChannelEncoderValue ?? latestValues.TestChannelEncoderValue;
            latestValues.TestChannelEncoderColour = updateInfo.m_testChannelEncoderColour ?? latestValues.TestChannelEncoderColour;
            latestValues.TestJogWheelEncoderValue = updateInfo.m_testJogWheelEncoderValue ?? latestValues.TestJogWheelEncoderValue;
            latestValues.TestJogWheelEncoderColour = updateInfo.m_testJogWheelEncoderColour ?? latestValues.TestJogWheelEncoderColour;

            latestValues.TestScreenEncoder1Value = updateInfo.m_testScreenEncoder1Value ?? latestValues.TestScreenEncoder1Value;
            latestValues.TestScreenEncoder1Colour = updateInfo.m_testScreenEncoder1Colour ?? latestValues.TestScreenEncoder1Colour;
            latestValues.TestScreenEncoder2Value = updateInfo.m_testScreenEncoder2Value ?? latestValues.TestScreenEncoder2Value;
            latestValues.TestScreenEncoder2Colour = updateInfo.m_testScreenEncoder2Colour ?? latestValues.TestScreenEncoder2Colour;
            latestValues.TestScreenEncoder3Value = updateInfo.m_testScreenEncoder3Value ?? latestValues.TestScreenEncoder3Value;
            latestValues.TestScreenEncoder3Colour = updateInfo.m_testScreenEncoder3Colour ?? latestValues.TestScreenEncoder3Colour;
            latestValues.TestScreenEncoder4Value = updateInfo.m_testScreenEncoder4Value ?? latestValues.TestScreenEncoder4Value;
            latestValues.TestScreenEncoder4Colour = updateInfo.m_testScreenEncoder4Colour ?? latestValues.TestScreenEncoder4Colour;

            // Draws four one-pixel boxes along the outer edges. The bottom and right edges sit at
            // Height - 1 and Width - 1.
            if (updateInfo.m_testBorderColour.HasValue)
            {
                var testBorderColour = updateInfo.m_testBorderColour.Value;
                ushort displayHeight = m_quanoVia.Height;
                ushort displayWidth = m_quanoVia.Width;

                // Top border
                m_quanoVia.DrawBox(0, 0, displayWidth, 1, testBorderColour, "testBorderTop");

                // Left border
                m_quanoVia.DrawBox(0, 0, 1, displayHeight, testBorderColour, "testBorderLeft");

                // Bottom border
                m_quanoVia.DrawBox(0, (ushort)(displayHeight - 1), displayWidth, 1, testBorderColour, "testBorderBottom");

                // Right border
                m_quanoVia.DrawBox((ushort)(displayWidth - 1), 0, 1, displayHeight, testBorderColour, "testBorderRight");
            }

            // The channel bar spans rows 1 to 32 and is Width - 2 wide, starting at x = 1, so the
            // left and right border columns stay untouched.
            if (updateInfo.m_testChannelEncoderValue.HasValue || updateInfo.m_testChannelEncoderColour.HasValue)
            {
                // Channel encoder bar
                const ushort barHeight = 32;
                ushort barWidth = (ushort)(m_quanoVia.Width - 2);
                DrawHorizontalBar(1, 1, barWidth, barHeight, latestValues.TestChannelEncoderValue, latestValues.TestChannelEncoderColour, "testChannelEncoder");
            }

            // The jog-wheel bar starts at row 33, directly below the 32-row channel bar, so it
            // spans rows 33 to 64.
            if (updateInfo.m_testJogWheelEncoderValue.HasValue || updateInfo.m_testJogWheelEncoderColour.HasValue)
            {
                // Jog wheel encoder bar
                const ushort barHeight = 32;
                const ushort barY = 33;
                ushort barWidth = (ushort)(m_quanoVia.Width - 2);

                DrawHorizontalBar(1, barY, barWidth, barHeight, latestValues.TestJogWheelEncoderValue, latestValues.TestJogWheelEncoderColour, "testJogWheelEncoder");
            }

            // Screen encoder bars
            var testScreenEncoderBarHeight = (ushort)(m_quanoVia.Height - 2 - 65);
            // The screen bars start at row 65, just below the jog-wheel bar, and are Height - 67
            // rows tall. The four columns sit side by side: widths 119, 120, 120 and 119 at x = 1,
            // 120, 240 and 360 cover x = 1 through 478 with no gap or overlap.
            if (updateInfo.m_testScreenEncoder1Value.HasValue || updateInfo.m_testScreenEncoder1Colour.HasValue)
            {
                
                DrawVerticalBar(1, 65, 119, testScreenEncoderBarHeight, latestValues.TestScreenEncoder1Value, latestValues.TestScreenEncoder1Colour, "testScreen1Encoder");
            }
            if (updateInfo.m_testScreenEncoder2Value.HasValue || updateInfo.m_testScreenEncoder2Colour.HasValue)
            {
                const ushort startX = 120;
                DrawVerticalBar(startX, 65, 120, testScreenEncoderBarHeight, latestValues.TestScreenEncoder2Value, latestValues.TestScreenEncoder2Colour, "testScreen2Encoder");
            }
            if (updateInfo.m_testScreenEncoder3Value.HasValue || updateInfo.m_testScreenEncoder3Colour.HasValue)
            {
                const ushort startX = 240;
                DrawVerticalBar(startX, 65, 120, testScreenEncoderBarHeight, latestValues.TestScreenEncoder3Value, latestValues.TestScreenEncoder3Colour, "testScreen3Encoder");
            }
            if (updateInfo.m_testScreenEncoder4Value.HasValue || updateInfo.m_testScreenEncoder4Colour.HasValue)
            {
                const ushort startX = 360;
                DrawVerticalBar(startX, 65, 119, testScreenEncoderBarHeight, latestValues.TestScreenEncoder4Value, latestValues.TestScreenEncoder4Colour, "testScreen4Encoder");
            }
        }

        /// <summary>
        /// In test mode all normal processing is skipped, so none of the merges below run and the
        /// stored normal-mode values stay as they were until test mode ends.
        /// </summary>
        protected override void DoDisplayUpdate(Uf1LargeDisplayUpdateInfo updateInfo, Uf1LargeDisplayLatestValues latestValues)
        {
            if (latestValues.TestModeActive)
            {
                DoTestModeDisplayUpdate(updateInfo, latestValues);
                return;
            }

            // The screen-saver state is not stored in latestValues. Any layout resend caused by
            // another field therefore passes false for it, unless this same update carries the
            // screen-saver flag.
            bool screenSaverActive = false;

            // Despite its name, this flag is set only when the update carries a meter-plugin
            // layout sub-mode. Further down it forces the string array, the string-array select
            // and the RTA graph to be resent, so the newly chosen layout is filled with current
            // data.
            bool layerOptionUpdated = updateInfo.m_meterPluginLayoutSubMode != null;
            // These merges must happen before the layout block, because UpdateAnalogueMeterTitles
            // reads the merged AnalogueMetersDualFormat and MidZoneMode.
            latestValues.AnalogueNeedlePeakHold = updateInfo.m_analogueMetersPeakHold ?? latestValues.AnalogueNeedlePeakHold;
            latestValues.MeterPeakHoldValues = updateInfo.m_meterPeakHoldValues ?? latestValues.MeterPeakHoldValues;
            latestValues.AnalogueMetersDualFormat = updateInfo.m_analogueMetersDualFormat ?? latestValues.AnalogueMetersDualFormat;

            latestValues.m_stringArray = updateInfo.m_stringArray ?? latestValues.m_stringArray;
            latestValues.m_meterValueStringArray = updateInfo.m_meterValueStringArray ?? latestValues.m_meterValueStringArray;
            latestValues.DigitalMetersTruePeak = updateInfo.m_digitalMetersTruePeak ?? latestValues.DigitalMetersTruePeak;
            latestValues.StringArraySelect = updateInfo.m_stringArraySelect ?? latestValues.StringArraySelect;
            latestValues.MidZoneMode = updateInfo.m_midZoneMode ?? latestValues.MidZoneMode;


            // Collects every change that could alter the layout chosen by SendGraphicsLayoutMode.
            // Sub-mode changes count only when they belong to the layer option or meter mode that
            // is currently active.
            bool graphicsLayoutModeUpdated = false;
            if (updateInfo.m_layerOption.HasValue)
            {
                latestValues.ScreenLayerOption = updateInfo.m_layerOption.Value;
                graphicsLayoutModeUpdated = true;
            }

            if (updateInfo.m_screenSaverActive != null)
            {
                screenSaverActive = updateInfo.m_screenSaverActive.Value;
                graphicsLayoutModeUpdated = true;
            }

            if (updateInfo.m_dawDisconnected != null)
            {
                latestValues.DawDisconnected = updateInfo.m_dawDisconnected.Value;
                graphicsLayoutModeUpdated = true;
            }

            if (updateInfo.m_identifyActive != null)
            {
                latestValues.IdentifyActive = updateInfo.m_identifyActive.Value;
                graphicsLayoutModeUpdated = true;
            }

            if (updateInfo.m_layerSelectActive != null)
            {
                latestValues.LayerSelectActive = updateInfo.m_layerSelectActive.Value;
                graphicsLayoutModeUpdated = true;
            }

            if (updateInfo.m_meterPluginModeActive != null)
            {
                latestValues.MeterPluginModeActive = updateInfo.m_meterPluginModeActive.Value;
                graphicsLayoutModeUpdated = true;
            }

            // The HUI sub-mode is stored even while another layer is active, so it is already
            // correct when the layer option later switches to a HUI-based one.
            if (updateInfo.m_huiLayoutSubMode != null)
            {
                latestValues.HuiLayoutSubMode = updateInfo.m_huiLayoutSubMode.Value;

                if (latestValues.ScreenLayerOption.IsHuiBased())
                {
                    graphicsLayoutModeUpdated = true;
                }
            }

            if (updateInfo.m_mcuLayoutSubMode != null)
            {
                latestValues.McuLayoutSubMode = updateInfo.m_mcuLayoutSubMode.Value;

                if (latestValues.ScreenLayerOption.IsMcuBased())
                {
                    graphicsLayoutModeUpdated = true;
                }
            }

            // Same rule as the HUI and MCU sub-modes: the value is always stored, but a resend
            // happens only when the plugin layer is the active one.
            if (updateInfo.m_pluginLayoutSubMode != null)
            {
                latestValues.PluginLayoutSubMode = updateInfo.m_pluginLayoutSubMode.Value;

                if (latestValues.ScreenLayerOption == LayerOption.Plugin)
                {
                    graphicsLayoutModeUpdated = true;
                }
            }

            if (updateInfo.m_meterPluginLayoutSubMode != null)
            {
                latestValues.MeterPluginLayoutSubMode = updateInfo.m_meterPluginLayoutSubMode.Value;

                // The analogue-meter titles are refreshed when the layout switches to analogue
                // meters, using the dual format and mid-zone mode already merged above.
                if (latestValues.MeterPluginModeActive)
                {
                    graphicsLayoutModeUpdated = true;

                    if (latestValues.MeterPluginLayoutSubMode == NcGraphicsMeterPluginLayoutSubMode.AnalogueMeter)
                    {
                        UpdateAnalogueMeterTitles(latestValues.AnalogueMetersDualFormat, latestValues.MidZoneMode);
                    }
                }
            }

            // The full merged state is passed, because the layout is chosen by priority across all
            // the flags and not just from the field that changed.
            if (graphicsLayoutModeUpdated)
            {
                SendGraphicsLayoutMode(
                    latestValues.ScreenLayerOption,
                    latestValues.HuiLayoutSubMode,
                    latestValues.McuLayoutSubMode,
                    latestValues.PluginLayoutSubMode,
                    latestValues.MeterPluginLayoutSubMode,
                    screenSaverActive,
                    latestValues.DawDisconnected,
                    latestValues.IdentifyActive,
                    latestValues.LayerSelectActive,
                    latestValues.MeterPluginModeActive
                );
            }

            // Top Mode
            if (updateInfo.m_topMode.HasValue)
            {
                // Top mode, pre/post and mute selection are forwarded as they arrive and are not
                // stored in latestValues.
                SendGraphicsTopMode(updateInfo.m_topMode.Value);
            }

            // Pre Post
            if (updateInfo.m_prePost.HasValue)
            {
                SendGraphicsPrePostSel(updateInfo.m_prePost.Value);
            }

            // Mute Sel
            if (updateInfo.m_muteSel.HasValue)
            {
                SendGraphicsMuteSel(updateInfo.m_muteSel.Value);
            }

            // Top String
            bool topStringUpdated = false;
            // Either new top strings or a change to the upper-case flag resends the stored
            // strings. A case-only update therefore re-renders the previous text.
            if (updateInfo.m_topStringValues != null)
            {
                latestValues.m_topStringValues = updateInfo.m_topStringValues;
                topStringUpdated = true;
            }

            if (updateInfo.m_convertTopStringValuesToUpperCase != null)
            {
                latestValues.m_convertTopStringValuesToUpperCase = updateInfo.m_convertTopStringValuesToUpperCase.Value;
                topStringUpdated = true;
            }

            if (topStringUpdated)
            {
                SendChangedStringValues(latestValues.m_topStringValues, 4, SendGraphicsTopString, latestValues.m_convertTopStringValuesToUpperCase);
            }

            // Top String Select
            if (updateInfo.m_topStrSel.HasValue)
            {
                SendGraphicsTopStrSel(updateInfo.m_topStrSel.Value);
            }

            // Track Names
            if (updateInfo.m_trackNameValues != null)
            {
                // Track names are forwarded straight from the update and are not kept in
                // latestValues.
                SendChangedStringValues(updateInfo.m_trackNameValues, 4, SendTrackName, false);
            }

            // Low Zone String and Low Zone Mode
            bool sendLowZoneModes = false;
            if (updateInfo.m_lowZoneModes != null)
            {
                latestValues.m_lowZoneModes = updateInfo.m_lowZoneModes;
                sendLowZoneModes = true;
            }
            if (updateInfo.m_barDisplayModes != null)
            {
                latestValues.m_barDisplayModes = updateInfo.m_barDisplayModes;
                sendLowZoneModes = true;
            }

            // Both lists are sent together, so nothing goes out until each list has been received
            // at least once. After that, a change to either list resends both from the stored
            // copies.
            if (sendLowZoneModes && latestValues.m_lowZoneModes != null && latestValues.m_barDisplayModes != null)
            {
                SendLowZoneModes(latestValues.m_lowZoneModes.ToArray(), latestValues.m_barDisplayModes.ToArray());
            }

            // Low String
            if (updateInfo.m_lowStringValues != null)
            {
                // Low strings are forwarded directly from the update and are not stored, like the
                // track names.
                SendChangedStringValues(updateInfo.m_lowStringValues, 4, SendLowString, false);
            }

            // Low Zone Bar data
            if (updateInfo.m_lowBarValues != null)
            {
                SendLowbarData(updateInfo.m_lowBarValues);
            }

            // Mid Zone Highlighted
            if (updateInfo.m_midZoneHighlighted != null)
            {
                SendMidZoneHighlighted(updateInfo.m_midZoneHighlighted.Value, false);
            }

            // Top zone bar background
            if (updateInfo.m_topZoneOn.HasValue)
            {
                SendTopZoneOn(updateInfo.m_topZoneOn.Value);
            }

            // Auto status
            if (updateInfo.m_dawAutoStatusValues != null)
            {
                SendAutoStatusValues(updateInfo.m_dawAutoStatusValues);
            }

            // Meter comp/gate
            if (updateInfo.m_compMeterValues != null)
            {
                SendMeterCompValues(updateInfo.m_compMeterValues);
            }

            if (updateInfo.m_gateMeterValues != null)
            {
                SendMeterGateValues(updateInfo.m_gateMeterValues);
            }

            // Top Bg Colours
            if (updateInfo.m_topBgColours != null)
            {
                SendTopBgColours(updateInfo.m_topBgColours);
            }

            // Timecode type and segments
            bool timecodeSegmentsUpdate = false;
            // The timecode digits and mode are resent as a pair whenever either one changes,
            // taking the other from the stored values.
            if (updateInfo.m_timecodeSegmentDigits != null)
            {
                latestValues.TimecodeSegmentDigits = updateInfo.m_timecodeSegmentDigits;
                timecodeSegmentsUpdate = true;
            }

            if (updateInfo.m_timecodeMode.HasValue)
            {
                latestValues.m_timecodeMode = updateInfo.m_timecodeMode.Value;
                timecodeSegmentsUpdate = true;
            }

            if (timecodeSegmentsUpdate)
            {
                var timecodeSegmentDigits = latestValues.TimecodeSegmentDigits.ToArray();
                var timecodeMode = latestValues.m_timecodeMode;
                SendTimecodeSegments(timecodeSegmentDigits, timecodeMode);
            }

            // MidZoneMode was merged at the top of the method, but it is only sent when this
            // update carries it.
            if (updateInfo.m_midZoneMode.HasValue)
            {
                SendMidZoneMode(updateInfo.m_midZoneMode.Value);
            }

            if (updateInfo.m_selectAssignString != null)
            {
                SendSelectAssignString(updateInfo.m_selectAssignString, latestValues.ScreenLayerOption);
            }

            // Meter layouts (digital, analogue and RTA) with the meter plugin active take their
            // strings from the meter-value array. Every other layout uses the standard string
            // array. Each array is resent on its own change or on a meter-plugin sub-mode change.
            if (latestValues.MeterPluginModeActive &&
                (latestValues.MeterPluginLayoutSubMode == NcGraphicsMeterPluginLayoutSubMode.DigitalMeter ||
                 latestValues.MeterPluginLayoutSubMode == NcGraphicsMeterPluginLayoutSubMode.AnalogueMeter ||
                 latestValues.MeterPluginLayoutSubMode == NcGraphicsMeterPluginLayoutSubMode.RtaMeter))
            {
                if (updateInfo.m_meterValueStringArray != null || layerOptionUpdated)
                {
                    // NOTE - Meter layouts use the meter plugin string array.
                    //        Otherwise the standard string array is used.
                    SendStringArrayData(latestValues.m_meterValueStringArray);
                }
            }
            else if (updateInfo.m_stringArray != null || layerOptionUpdated)
            {
                SendStringArrayData(latestValues.m_stringArray);
            }

            // In digital-meter layout the select byte comes from the true-peak flag: true sends
            // 255, and false or null sends 0. Otherwise the stored StringArraySelect is sent.
            if (latestValues.MeterPluginModeActive &&
                latestValues.MeterPluginLayoutSubMode == NcGraphicsMeterPluginLayoutSubMode.DigitalMeter)
            {
                if (updateInfo.m_digitalMetersTruePeak.HasValue || layerOptionUpdated)
                {
                    SendStringArraySelect(latestValues.DigitalMetersTruePeak == true ? (byte)255 : (byte)0);
                }
            }
            else if (updateInfo.m_stringArraySelect.HasValue || layerOptionUpdated)
            {
                SendStringArraySelect(latestValues.StringArraySelect);
            }

            if (updateInfo.m_stringArrayActive != null)
            {
                SendStringArrayActive(updateInfo.m_stringArrayActive.Value);
            }

            if (updateInfo.m_soloActive.HasValue)
            {
                SendSoloActive(updateInfo.m_soloActive.Value);
            }
            if (updateInfo.m_lowZoneColours != null)
            {
                SendLowBarColourMode(updateInfo.m_lowZoneColours);
            }

            // section for Meter Plugin ONLY
            if (latestValues.MeterPluginModeActive)
            {
                bool rtaTopScaleUpdated = false;
                if (updateInfo.m_rtaTopScale != null)
                {
                    latestValues.m_rtaTopScale = updateInfo.m_rtaTopScale.Value;
                    rtaTopScaleUpdated = true;
                }
                if (updateInfo.m_rtaBottomScale != null)
                {
                    latestValues.m_rtaBottomScale = updateInfo.m_rtaBottomScale.Value;
                    rtaTopScaleUpdated = true;
                }
                // A change to either the top or the bottom scale sends the pair. The RTA tile
                // driver gets the integer range before the range message is queued.
                if (rtaTopScaleUpdated)
                {
                    m_rtaDisplayRtaTileMeterDriver.UpdateMinMax(latestValues.m_rtaBottomScale.AsInt(), latestValues.m_rtaTopScale.AsInt());
                    SendMeterRange(latestValues.m_rtaTopScale, latestValues.m_rtaBottomScale);
                }
                bool rtaMeterValueUpdated = false;
                if (updateInfo.m_rtaMeterValues != null)
                {
                    latestValues.m_rtaSourceMeterValues = updateInfo.m_rtaMeterValues;
                    rtaMeterValueUpdated = true;
                }

                // The RTA graph is redrawn from the stored meter values when new values arrive,
                // when the scale changes, or when the meter-plugin sub-mode changes.
                if (rtaMeterValueUpdated || rtaTopScaleUpdated || layerOptionUpdated)
                {
                    SendRtaGraphData(latestValues.m_rtaSourceMeterValues, latestValues.m_rtaTopScale, latestValues.m_rtaBottomScale);
                }

                if (updateInfo.m_rtaSelectedBand != null)
                {
                    SendGraphHighlightIndex(updateInfo.m_rtaSelectedBand.Value);
                }

                // By this point the stored sub-mode already holds any value carried by the update,
                // so this resolves to the merged value.
                var meterPluginLayoutSubMode = updateInfo.m_meterPluginLayoutSubMode ?? latestValues.MeterPluginLayoutSubMode;

                if (meterPluginLayoutSubMode.Equals(NcGraphicsMeterPluginLayoutSubMode.DigitalMeter))
                {
                    // A change to any one of correlation, stereo balance or Lissajous data resends
                    // all three, using the stored copies for the others.
                    bool graphDataUpdated = false;
                    if (updateInfo.m_correlation != null)
                    {
                        graphDataUpdated = true;
                        latestValues.m_correlation = updateInfo.m_correlation.Value;
                    }
                    if (updateInfo.m_stereoBalance != null)
                    {
                        graphDataUpdated = true;
                        latestValues.m_stereoBalance = updateInfo.m_stereoBalance.Value;
                    }
                    if (updateInfo.m_lissajousData != null)
                    {
                        graphDataUpdated = true;
                        latestValues.m_lissajousData = updateInfo.m_lissajousData;
                    }
                    if (graphDataUpdated)
                    {
                        SendLissajousGraphData(
                            latestValues.m_correlation,
                            latestValues.m_stereoBalance,
                            latestValues.m_lissajousData);
                    }
                }
            }
            else // if not the MeterPlugin
            {
                // The EQ scale is stored only when it is marked as updated. The graph itself is
                // drawn only when new graph data arrives, so a scale-only update takes effect at
                // the next graph update.
                if (updateInfo.m_eqScaleData.IsUpdated == true)
                {
                    latestValues.m_eqScaleData = updateInfo.m_eqScaleData;
                }

                if (updateInfo.m_eqGraphData != null)
                {
                    SendEQGraphData(updateInfo.m_eqGraphData, latestValues.m_eqScaleData);
                }
            }

            // The remaining fields are handled in every non-test layout, whether or not the meter
            // plugin is active.
            if (updateInfo.m_graphPersistenceFrames != null)
            {
                SendGraphPersistence(updateInfo.m_graphPersistenceFrames.Value);
            }
            if (updateInfo.m_lowZoneArrows != null)
            {
                SendLowZoneArrows(updateInfo.m_lowZoneArrows.Value);
            }
            if (updateInfo.m_scrollbarPercentage.HasValue)
            {
                SendScrollPosition(updateInfo.m_scrollbarPercentage.Value);
            }
            if (updateInfo.m_meterValues != null)
            {
                // The meter arrays are read at indexes 0 and 1, so each array carries two entries.
                // The same two-entry layout holds for the peak arrays and the stored peak-hold
                // values.
                SendMeterRmsData(updateInfo.m_meterValues[0], updateInfo.m_meterValues[1]);
            }
            if (updateInfo.m_meterPeakValues != null)
            {
                SendMeterPeakData(updateInfo.m_meterPeakValues[0], updateInfo.m_meterPeakValues[1]);
            }
            // A change to either the peak-hold values or the peak-hold setting resends peak hold.
            // With peaks off while VU/PPM is shown, zeros are sent instead of the stored values.
            if (updateInfo.m_meterPeakHoldValues != null || updateInfo.m_analogueMetersPeakHold != null)
            {
                if (latestValues.AnalogueNeedlePeakHold == MeterPluginAnalogueMetersPeakHold.PeaksOff && IsShowingVuPpm()) // Peaks off mode
                {
                    SendMeterPeakHoldData(0, 0);
                }
                else
                {
                    SendMeterPeakHoldData(latestValues.MeterPeakHoldValues[0], latestValues.MeterPeakHoldValues[1]);
                }
            }
            if (updateInfo.m_metersOverloadValues != null)
            {
                SendMeterOverload(updateInfo.m_metersOverloadValues.Value);
            }

            // A dual-format change updates the analogue titles whatever the current layout.
            // UpdateAnalogueMeterTitles itself returns early unless VU/PPM is showing.
            if (updateInfo.m_analogueMetersDualFormat != null)
            {
                UpdateAnalogueMeterTitles(updateInfo.m_analogueMetersDualFormat.Value, latestValues.MidZoneMode);
            }
        }

        /// <summary>
        /// Writes the left and right analogue-meter titles into the meter-value string array. In
        /// the channel-expand or mode-select mid-zone modes, the left title is "MONO" and the right
        /// one is emptied. Otherwise the dual format picks L/R or M/S, and any other format leaves
        /// the titles unchanged.
        /// </summary>
        private void UpdateAnalogueMeterTitles(MeterPluginAnalogueMetersDualFormat dualFormat, NcUf1MidZoneMode midZoneMode)
        {
            if (!IsShowingVuPpm()) return;

            string leftString;
            string rightString;
            if (midZoneMode == NcUf1MidZoneMode.MidMenuChannelExpand || midZoneMode == NcUf1MidZoneMode.ModeSelect)
            {
                leftString = "MONO";
                rightString = string.Empty;
            }
            else
            {
                switch (dualFormat)
                {
                    case MeterPluginAnalogueMetersDualFormat.LeftRight:
                        leftString = "L";
                        rightString = "R";
                        break;
                    case MeterPluginAnalogueMetersDualFormat.MidSide:
                        leftString = "M";
                        rightString = "S";
                        break;
                    default:
                        return;
                }
            }

            // The left title goes to the AnalogueMeterDualFormat slot and the right title to the
            // slot after it.
            UpdateStringArrayValue(nameof(Uf1LargeDisplayIDs.AnalogueMeterDualFormat), leftString, (int)Uf1LargeDisplayIDs.AnalogueMeterDualFormat, info => ref info.m_meterValueStringArray);
            UpdateStringArrayValue(nameof(Uf1LargeDisplayIDs.AnalogueMeterDualFormat), rightString, (int)Uf1LargeDisplayIDs.AnalogueMeterDualFormat + 1, info => ref info.m_meterValueStringArray);
        }

        /// <summary>
        /// Packs one 4-bit brightness value per input byte into two per output byte. It then sends
        /// the packed buffer, 250 bytes per message. Block 0 also carries the stereo balance and
        /// correlation.
        /// </summary>
        private void SendLissajousGraphData(sbyte correlation, sbyte stereoBalance, IReadOnlyList<byte> lissajousBrightnessData)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Sending Lissajous Graph Data.");

            // Math.Ceiling(8556.5) gives a fixed 8557-byte buffer. Input shorter than 17114 values
            // leaves the trailing bytes zero, and those zeros are still sent.
            var packedByteArray = new byte[(int)Math.Ceiling(8556.5)];

            bool isEvenIteration = true;
            int packedArrayIndex = 0;
            foreach (var byteValue in lissajousBrightnessData)
            {
                // Lisajous brightness data byte is in form:               [0000][BBBB]
                // Packed array byte will be in form: [BrightnessValue1][BrightnessValue0]
                // Note that the first brightness byte is for the LAST graph element to be drawn.
                // Even iterations are the lower nibble
                if (isEvenIteration)
                {
                    // An even-position value is written as the low nibble. It relies on the
                    // input's upper four bits being zero, as the note above describes.
                    packedByteArray[packedArrayIndex] = byteValue;
                    isEvenIteration = !isEvenIteration;
                }
                //Odd iterations are the upper nibble
                else
                {
                    // An odd-position value is shifted into the high nibble and added. For
                    // example, inputs 0x3 then 0xA give 0xA3, and then the index moves to the next
                    // byte.
                    packedByteArray[packedArrayIndex] += (byte)(byteValue << 4);
                    isEvenIteration = !isEvenIteration;
                    packedArrayIndex++;    //increment the index
                }
            }

            var packedByteList = packedByteArray.ToList();

            // Block 0 loses three of its 250 bytes to the block type, balance and correlation, so
            // the count treats the buffer as three bytes longer. For 8557 bytes: 8560 / 250 =
            // 34.24, the ceiling is 35, and minus 1 gives 34 as the highest block index.
            int blockStartOffset = 3;
            var numberOfBlocks = (byte)(Math.Ceiling(((packedByteList.Count + blockStartOffset) / 250.0)) - 1);
            // Blocks are queued from the highest index down to 0, so the block carrying balance
            // and correlation is queued last.
            for (int blockStartIndex = numberOfBlocks; blockStartIndex >= 0; --blockStartIndex)
            {
                // The start is shifted back by the three header bytes. With 8557 bytes, block 1
                // starts at 247 and block 34 at 8497.
                int blockDataStartIndex = blockStartIndex * 250 - blockStartOffset;
                int modulo = (packedByteList.Count + blockStartOffset) % 250;
                // Only the last block can be short. In the 8557-byte example, 8560 % 250 = 60, so
                // block 34 takes bytes 8497 to 8556. A remainder of 0 means the last block is a
                // full 250.
                int numberOfBytesInBlock = (modulo != 0 && blockStartIndex == numberOfBlocks) ? modulo : 250;
                var txMsg = TxMessage.Allocate(NcGraphicsMid.GenericSideDisplay);
                txMsg.AddByte((byte)NcGraphicsCommandGroups.CyrefenGraphOps);
                txMsg.AddByte((byte)NcGraphicsObjectTargetIds.GraphData);
                // NOTE: Each packet is limited to 250 bytes.
                txMsg.AddByte((byte)blockStartIndex); // block Index
                if (blockStartIndex == 0)
                {
                    //For the first block, send Stereo Balance and Correlation information
                    txMsg.AddByte((byte)NcGraphicsParamIds.TileGraphStereoBalanceAndCorrelation); // block type
                    txMsg.AddSByte(stereoBalance);
                    txMsg.AddSByte(correlation);
                    // For block 0 the start moves from -3 back to 0 and the count drops to 247, so
                    // the message with its three extra bytes still totals 250 payload bytes after
                    // the index.
                    blockDataStartIndex += blockStartOffset;
                    numberOfBytesInBlock -= blockStartOffset;
                }

                // Skip and Take clamp at the end of the list, so a block never reads past the
                // packed data.
                txMsg.AddBuffer(packedByteList.Skip(blockDataStartIndex).Take(numberOfBytesInBlock).ToArray());
                txMsg.End();
                m_priroraDevice.QueueForSend($"UF1LargeDisplay GOBJ_GRAPH_DATA {blockStartIndex}", txMsg, false);
            }
        }

        /// <summary>
        /// Chooses one layout mode and sub-mode from the merged flags by fixed priority: identify,
        /// layer select, screen saver, meter plugin, HUI send channel select, HUI send group, DAW
        /// disconnected, then HUI-based, MCU-based, plugin and HUI channel mode layers. The two HUI
        /// send layers therefore still show their message while the DAW is disconnected.
        /// </summary>
        private void SendGraphicsLayoutMode(LayerOption layerOption, NcGraphicsHuiLayoutSubMode huiLayoutSubMode, NcGraphicsMcuLayoutSubMode mcuLayoutSubMode, NcGraphicsPluginLayoutSubMode pluginLayoutSubMode, NcGraphicsMeterPluginLayoutSubMode meterPluginLayoutSubMode, bool showScreenSaver, bool dawDisconnected, bool identifyActive, bool layerSelectActive, bool meterPluginModeActive)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, $"SendGraphicsLayoutMode: Sending mode {layerOption}");
            s_trace.TraceEvent(TraceEventType.Verbose, $"SendGraphicsLayoutMode: Sending huiLayoutSubMode {huiLayoutSubMode}");
            s_trace.TraceEvent(TraceEventType.Verbose, $"SendGraphicsLayoutMode: Sending mcuLayoutSubMode {mcuLayoutSubMode}");
            s_trace.TraceEvent(TraceEventType.Verbose, $"SendGraphicsLayoutMode: Sending pluginLayoutSubMode {pluginLayoutSubMode}");
            NcGraphicsObjectLayoutMode mode;
            byte layoutSubMode;

            if (identifyActive)
            {
                mode = NcGraphicsObjectLayoutMode.Bitmap;
                layoutSubMode = (byte)NcGraphicsBitmapLayoutSubMode.Identify;
            }
            else if (layerSelectActive)
            {
                mode = NcGraphicsObjectLayoutMode.Bitmap;
                layoutSubMode = (byte)NcGraphicsBitmapLayoutSubMode.LayerSel;
            }
            else if (showScreenSaver)
            {
                mode = NcGraphicsObjectLayoutMode.ScreenSaver;
                layoutSubMode = 255;
            }
            else if (meterPluginModeActive)
            {
                mode = NcGraphicsObjectLayoutMode.MeterPlugin;
                layoutSubMode = (byte)meterPluginLayoutSubMode;
            }
            else if (layerOption == LayerOption.HuiSendChSel)
            {
                mode = NcGraphicsObjectLayoutMode.Message;
                layoutSubMode = (byte)NcGraphicsMessageLayoutSubMode.Channel;
            }
            else if (layerOption == LayerOption.HuiSendGroup)
            {
                mode = NcGraphicsObjectLayoutMode.Message;
                layoutSubMode = (byte)NcGraphicsMessageLayoutSubMode.Group;
            }
            else if (dawDisconnected)
            {
                mode = NcGraphicsObjectLayoutMode.Message;
                layoutSubMode = (byte)NcGraphicsMessageLayoutSubMode.Disconnected;
            }
            else if (layerOption.IsHuiBased())
            {
                mode = NcGraphicsObjectLayoutMode.Hui;
                layoutSubMode = (byte)huiLayoutSubMode;
            }
            else if (layerOption.IsMcuBased())
            {
                mode = NcGraphicsObjectLayoutMode.Mcu;
                layoutSubMode = (byte)mcuLayoutSubMode;
            }
            else if (layerOption == LayerOption.Plugin)
            {
                mode = NcGraphicsObjectLayoutMode.Plugin;
                layoutSubMode = (byte)pluginLayoutSubMode;
            }
            else if (layerOption == LayerOption.HuiChannelMode)
            {
                mode = NcGraphicsObjectLayoutMode.MidiCc;
                //Set as 0 so nothing intelligent can be shown
                //Only reason this is required is to update the leds controlling the 12 buttons if not done for scribble strip
                layoutSubMode = 0;
            }
            else
            {
                // Both variables are still assigned after the assertion, so if it returns, a
                // bitmap layout with sub-mode 0 is sent.
                PriroraAssert.Fail("No LayoutMode for " + layerOption + ", dawDisconnected: " + dawDisconnected);
                mode = NcGraphicsObjectLayoutMode.Bitmap;
                layoutSubMode = 0;
            }

            // The layout message carries four bytes: command group, layout-mode target, mode and
            // sub-mode.
            var txMsg = TxMessage.Allocate(NcGraphicsMid.GenericSideDisplay);
            txMsg.AddByte((byte)NcGraphicsCommandGroups.CyrefenGraphOps);
            txMsg.AddByte((byte)NcGraphicsObjectTargetIds.LayoutMode);
            txMsg.AddByte((byte)mode);
            txMsg.AddByte(layoutSubMode);
            txMsg.End();

            m_priroraDevice.QueueForSend("UF1LargeDisplay GOBJ_LAYOUT_MODE", txMsg, false);
        }
    }
}
