/*
 * Builds the assigner controls for the four strips and the test-mode encoders of the UF1 large
 * display. It also re-ranges the meters when the mid-zone mode changes, and reports which meter
 * plugin sub-mode is showing. Each control gets event handlers that write into the shared
 * CurrentInfo/UpdateInfo state, either through ref-returning field selectors or through ref
 * arguments, and is then registered with m_priroraDevice. The encoder laws are kept in fields: the
 * prepare handlers write them and the display handlers read them. So a prepare must arrive before
 * its display values can be scaled. The Is* helpers take a snapshot of two CurrentInfo fields
 * under CurrentAndUpdateInfoLock and test them outside the lock.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.RawMeter;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.NucleusXGraphics;
using System.Text;
using System.Runtime.CompilerServices;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    ///<summary>Hard-wires the components and control flow of a UF1 display control with large strips</summary>
	public partial class Uf1LargeDisplay : QuanoViaControl<Uf1LargeDisplayUpdateInfo, Uf1LargeDisplayLatestValues>
    {
        #region Setup assigner controls
        
        /// <summary>
        /// Creates one full set of strip assigners for each of the four strips. Every assigner in a
        /// strip shares the regular value that GetStripRegular derives from the tile's regular and
        /// the strip index, and each is passed 0 as the following argument. Each handler passes the
        /// strip index and a selector that returns a ref to the matching per-strip field, so the
        /// shared update helpers can write the right slot.
        /// </summary>
        private void CreateStripControls(int tileRegular)
        {
            // The four loop passes match the width 4 given to the one-bit-per-strip bitfield
            // fields below. The arrow field uses 8 because it holds two bits per strip.
            for (byte cb = 0; cb < 4; cb++)
            {
                // Copies the loop counter into a fresh local on each pass. C# for-loop variables
                // are shared across iterations, so lambdas that captured cb would all see its
                // final value of 4 when their events fire later.
                byte stripIndex = cb;

                int regularThisStrip = GetStripRegular(stripIndex, tileRegular);

                var preOrPostAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.PreOrPost", AssignerRegularity.NucleusX, regularThisStrip, 0);
                // Sets or clears this strip's bit in m_prePost; MuteSel, TopStrSel, TopZoneOn and
                // MidZoneHighlighted follow the same pattern with their own fields.
                preOrPostAssigner.DisplayIfValidChanged += (sender, e) => UpdateByteBitfieldValue("PrePost", e, stripIndex, 4, info => ref info.m_prePost);
                m_priroraDevice.AddControl(preOrPostAssigner);
                var muteSelAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.MuteSel", AssignerRegularity.NucleusX, regularThisStrip, 0);
                muteSelAssigner.DisplayIfValidChanged += (sender, e) => UpdateByteBitfieldValue("MuteSel", e, stripIndex, 4, info => ref info.m_muteSel);
                m_priroraDevice.AddControl(muteSelAssigner);
                var topStringAssigner = new LegendOrLabelEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.TopString", AssignerRegularity.NucleusX, regularThisStrip, 0, 11);
                // Writes this strip's entry of m_topStringValues from the legend/label event. The
                // other string fields use the same helper with their own arrays.
                topStringAssigner.LegendOrLabelChanged += (sender, e) => UpdateStringArrayValue("TopString", e, stripIndex, info => ref info.m_topStringValues);
                m_priroraDevice.AddControl(topStringAssigner);

                // The top switch displayer is not added to m_priroraDevice here. It is stored per
                // strip so that other code can fetch it through GetTopSwitchStateDisplayer, and
                // its handler still feeds the TopStrSel bitfield.
                var topSwitchStateDisplayer = new CyrefenControlDisplayer();
                m_topSwitchStateDisplayers[stripIndex] =  topSwitchStateDisplayer ;
                topSwitchStateDisplayer.DisplayIfValidChanged += (_, e) => UpdateByteBitfieldValue("TopStrSel", e, stripIndex, 4, info => ref info.m_topStrSel);

                var trackNameAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.TrackName", AssignerRegularity.NucleusX, regularThisStrip, 0);
                trackNameAssigner.DisplayIfValidChanged += (sender, e) => UpdateStringArrayValue("TrackName", e, stripIndex, info => ref info.m_trackNameValues);
                m_priroraDevice.AddControl(trackNameAssigner);
                var lowZoneModeAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneMode", AssignerRegularity.NucleusX, regularThisStrip, 0);
                // Enum-valued fields go through UpdateEnumFromEnumValueEventArgs with the enum
                // type as the generic argument, so each array keeps its own enum type.
                lowZoneModeAssigner.DisplayIfValidChanged += (sender, e) => UpdateEnumFromEnumValueEventArgs<NucleusXGraphicsLowZoneMode>("LowZoneMode", e, stripIndex, info => ref info.m_lowZoneModes);
                m_priroraDevice.AddControl(lowZoneModeAssigner);
                var lowZoneColourAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneColour", AssignerRegularity.NucleusX, regularThisStrip, 0);
                lowZoneColourAssigner.DisplayIfValidChanged += (sender, e) => UpdateEnumFromEnumValueEventArgs<NcUf1LowbarColourMode>("LowZoneColour", e, stripIndex, info => ref info.m_lowZoneColours);
                m_priroraDevice.AddControl(lowZoneColourAssigner);
                var topZoneOnAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.TopZoneOn", AssignerRegularity.NucleusX, regularThisStrip, 0);
                topZoneOnAssigner.DisplayIfValidChanged += (sender, e) => UpdateByteBitfieldValue("TopZoneOn", e, stripIndex, 4, info => ref info.m_topZoneOn);
                m_priroraDevice.AddControl(topZoneOnAssigner);
                var autoModeAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.AutoMode", AssignerRegularity.NucleusX, regularThisStrip, 0);
                autoModeAssigner.DisplayIfValidChanged += (sender, e) => UpdateEnumFromEnumValueEventArgs<DawAutoMode>("AutoMode", e, stripIndex, info => ref info.m_dawAutoModeValues);
                m_priroraDevice.AddControl(autoModeAssigner);
                var autoStatusAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.AutoStatus", AssignerRegularity.NucleusX, regularThisStrip, 0);
                autoStatusAssigner.DisplayIfValidChanged += (sender, e) => UpdateEnumFromEnumValueEventArgs<DawAutoStatus>("AutoStatus", e, stripIndex, info => ref info.m_dawAutoStatusValues);
                m_priroraDevice.AddControl(autoStatusAssigner);

                // The comp and gate meter drivers both take their segment count from
                // s_channelDynamicsMeterInfo. They report through ChanStripCompMeterUpdated or
                // ChanStripGateMeterUpdated together with the strip index, and each driver is
                // handed to its assigner rather than registered directly.
                var compMeterDriver = new QuanoViaSegmentedTileMeterDriver(s_channelDynamicsMeterInfo.Segments, ChanStripCompMeterUpdated, stripIndex, 0, true, false);
                var compMeterAssigner = new CompMeterAssignerControl("Evratix.Uf1.LargeDisplay.Strip.ChanStripCompMeter", AssignerRegularity.NucleusX, regularThisStrip, 0, s_channelDynamicsMeterInfo, compMeterDriver);
                m_priroraDevice.AddControl(compMeterAssigner);
                var gateMeterDriver = new QuanoViaSegmentedTileMeterDriver(s_channelDynamicsMeterInfo.Segments, ChanStripGateMeterUpdated, stripIndex, 0, true, false);
                var gateMeterAssigner = new GateMeterAssignerControl("Evratix.Uf1.LargeDisplay.Strip.ChanStripGateMeter", AssignerRegularity.NucleusX, regularThisStrip, 0, s_channelDynamicsMeterInfo, gateMeterDriver);
                m_priroraDevice.AddControl(gateMeterAssigner);
                // Uses a plain EventAssignerControl because the low bar needs both the prepare and
                // display events, not just the DisplayIfValid change that the neighbouring
                // assigners use.
                var lowBarValueAssigner = new EventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.LowBarValue", AssignerRegularity.NucleusX, regularThisStrip, 0);
                // Each strip keeps its own law and display mode from its prepare, which must arrive
                // before the values it scales.
                lowBarValueAssigner.PrepareChanged += (sender, e) => LowBarValuePrepared(e, stripIndex);
                lowBarValueAssigner.DisplayChanged += (sender, e) => LowBarValueUpdated(e, stripIndex);
                m_priroraDevice.AddControl(lowBarValueAssigner);
                var midZoneHighlightedAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.MidZoneHighlighted", AssignerRegularity.NucleusX, regularThisStrip, 0);
                midZoneHighlightedAssigner.DisplayIfValidChanged += (sender, e) => UpdateByteBitfieldValue("MidZoneHighlighted", e, stripIndex, 4, info => ref info.m_midZoneHighlighted);
                m_priroraDevice.AddControl(midZoneHighlightedAssigner);
                // The low string uses a CyrefenLabelControl and listens to TextValueUpdated
                // instead of a DisplayIfValid event, but it ends up in the same string-array
                // helper.
                var lowStringAssigner = new CyrefenLabelControl("Evratix.Uf1.LargeDisplay.Strip.LowString", AssignerRegularity.NucleusX, regularThisStrip, 0, false, null);
                lowStringAssigner.TextValueUpdated += (sender, e) => UpdateStringArrayValue("LowString", e, stripIndex, info => ref info.m_lowStringValues);
                m_priroraDevice.AddControl(lowStringAssigner);
                var chanSlotAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.ChanSlot", AssignerRegularity.NucleusX, regularThisStrip, 0);
                chanSlotAssigner.DisplayIfValidChanged += (sender, e) => UpdateStringArrayValue("ChanSlot", e, stripIndex, info => ref info.m_chanSlotStringValues, true);
                m_priroraDevice.AddControl(chanSlotAssigner);
                var channelTypeTextAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.ChannelTypeText", AssignerRegularity.NucleusX, regularThisStrip, 0);
                channelTypeTextAssigner.DisplayIfValidChanged += (sender, e) => UpdateStringArrayValue("ChannelTypeText", e, stripIndex, info => ref info.m_chanTypeStringValues);
                m_priroraDevice.AddControl(channelTypeTextAssigner);
                var topBgColourAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.TopBgColour", AssignerRegularity.NucleusX, regularThisStrip, 0);
                topBgColourAssigner.DisplayIfValidChanged += (sender, e) => UpdateEnumFromEnumValueEventArgs<LedColourType>("TopBgColour", e, stripIndex, info => ref info.m_topBgColours);
                m_priroraDevice.AddControl(topBgColourAssigner);

                // Each strip owns two adjacent bits in m_lowZoneArrows, left at 2×strip and right
                // one above. For example, strip 2 uses bit 4 for the left arrow and bit 5 for the
                // right, and the four strips together fill bits 0 to 7.
                int leftArrowBitfieldIndex = stripIndex * 2;
                int rightArrowBitfieldIndex = leftArrowBitfieldIndex + 1;
                var leftArrowAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneLeftArrow", AssignerRegularity.NucleusX, regularThisStrip, 0);
                leftArrowAssigner.DisplayIfValidChanged += (_, e) => UpdateByteBitfieldValue("LowZoneArrows", e, leftArrowBitfieldIndex, 8, info => ref info.m_lowZoneArrows);
                m_priroraDevice.AddControl(leftArrowAssigner);
                var rightArrowAssigner = new DisplayIfValidEventAssignerControl("Evratix.Uf1.LargeDisplay.Strip.LowZoneRightArrow", AssignerRegularity.NucleusX, regularThisStrip, 0);
                rightArrowAssigner.DisplayIfValidChanged += (_, e) => UpdateByteBitfieldValue("LowZoneArrows", e, rightArrowBitfieldIndex, 8, info => ref info.m_lowZoneArrows);
                m_priroraDevice.AddControl(rightArrowAssigner);
            }
        }

        /// <summary>
        /// Creates five test-mode encoder assigners (channel, jog wheel and screen encoders 1 to
        /// 4), all with the given regularity and regular. Each one subscribes two prepare handlers,
        /// which run in subscription order: the first updates the colour in both CurrentInfo and
        /// UpdateInfo, and the second stores the law in its own field. The display handler reads
        /// that law field when the event fires, not when the handler is subscribed, so it always
        /// scales with the most recent prepare.
        /// </summary>
        private void CreateTestModeControls(AssignerRegularity assignerRegularity, int regular)
        {
            var channelEncoderAssigner = new EventAssignerControl("Evratix.Uf1.LargeDisplay.Test.Channel.Encoder", assignerRegularity, regular, 0);
            // Passes refs to both the current and pending update fields so the helper can set both
            // copies of the colour in one call.
            channelEncoderAssigner.PrepareChanged += (sender, e) => UpdateLedColourTypeFromPrepareArgs(sender, e, ref CurrentInfo.m_testChannelEncoderColour, ref UpdateInfo.m_testChannelEncoderColour);
            channelEncoderAssigner.PrepareChanged += (_, e) => UpdateLawFromPrepareArgs(e, ref m_channelEncoderLaw);
            // The display handler receives the label used by the helper, the current law, the
            // DefaultInfo value and refs to the current and update value fields. The screen
            // encoder blocks below repeat this with their own fields.
            channelEncoderAssigner.DisplayChanged += (_, e) => UpdateControlValueFromRealArgs("UF1 ChannelEncoder", e, m_channelEncoderLaw, DefaultInfo.m_testChannelEncoderValue, ref CurrentInfo.m_testChannelEncoderValue, ref UpdateInfo.m_testChannelEncoderValue);
            m_priroraDevice.AddControl(channelEncoderAssigner);

            var jogWheelEncoderAssigner = new EventAssignerControl("Evratix.Uf1.LargeDisplay.Test.JogWheel.Encoder", assignerRegularity, regular, 0);
            jogWheelEncoderAssigner.PrepareChanged += (sender, e) => UpdateLedColourTypeFromPrepareArgs(sender, e, ref CurrentInfo.m_testJogWheelEncoderColour, ref UpdateInfo.m_testJogWheelEncoderColour);
            jogWheelEncoderAssigner.PrepareChanged += (_, e) => UpdateLawFromPrepareArgs(e, ref m_jogWheelEncoderLaw);
            jogWheelEncoderAssigner.DisplayChanged += (_, e) => UpdateControlValueFromRealArgs("UF1 Jog wheel", e, m_jogWheelEncoderLaw, DefaultInfo.m_testJogWheelEncoderValue, ref CurrentInfo.m_testJogWheelEncoderValue, ref UpdateInfo.m_testJogWheelEncoderValue);
            m_priroraDevice.AddControl(jogWheelEncoderAssigner);

            var screenEncoder1Assigner = new EventAssignerControl("Evratix.Uf1.LargeDisplay.Test.ScreenEncoder1", assignerRegularity, regular, 0);
            screenEncoder1Assigner.PrepareChanged += (sender, e) => UpdateLedColourTypeFromPrepareArgs(sender, e, ref CurrentInfo.m_testScreenEncoder1Colour, ref UpdateInfo.m_testScreenEncoder1Colour);
            screenEncoder1Assigner.PrepareChanged += (_, e) => UpdateLawFromPrepareArgs(e, ref m_screen1EncoderLaw);
            screenEncoder1Assigner.DisplayChanged += (_, e) => UpdateControlValueFromRealArgs("UF1 ScreenEncoder1", e, m_screen1EncoderLaw, DefaultInfo.m_testScreenEncoder1Value, ref CurrentInfo.m_testScreenEncoder1Value, ref UpdateInfo.m_testScreenEncoder1Value);
            m_priroraDevice.AddControl(screenEncoder1Assigner);

            var screenEncoder2Assigner = new EventAssignerControl("Evratix.Uf1.LargeDisplay.Test.ScreenEncoder2", assignerRegularity, regular, 0);
            screenEncoder2Assigner.PrepareChanged += (sender, e) => UpdateLedColourTypeFromPrepareArgs(sender, e, ref CurrentInfo.m_testScreenEncoder2Colour, ref UpdateInfo.m_testScreenEncoder2Colour);
            screenEncoder2Assigner.PrepareChanged += (_, e) => UpdateLawFromPrepareArgs(e, ref m_screen2EncoderLaw);
            screenEncoder2Assigner.DisplayChanged += (_, e) => UpdateControlValueFromRealArgs("UF1 ScreenEncoder2", e, m_screen2EncoderLaw, DefaultInfo.m_testScreenEncoder2Value, ref CurrentInfo.m_testScreenEncoder2Value, ref UpdateInfo.m_testScreenEncoder2Value);
            m_priroraDevice.AddControl(screenEncoder2Assigner);

            var screenEncoder3Assigner = new EventAssignerControl("Evratix.Uf1.LargeDisplay.Test.ScreenEncoder3", assignerRegularity, regular, 0);
            screenEncoder3Assigner.PrepareChanged += (sender, e) => UpdateLedColourTypeFromPrepareArgs(sender, e, ref CurrentInfo.m_testScreenEncoder3Colour, ref UpdateInfo.m_testScreenEncoder3Colour);
            screenEncoder3Assigner.PrepareChanged += (_, e) => UpdateLawFromPrepareArgs(e, ref m_screen3EncoderLaw);
            screenEncoder3Assigner.DisplayChanged += (_, e) => UpdateControlValueFromRealArgs("UF1 ScreenEncoder3", e, m_screen3EncoderLaw, DefaultInfo.m_testScreenEncoder3Value, ref CurrentInfo.m_testScreenEncoder3Value, ref UpdateInfo.m_testScreenEncoder3Value);
            m_priroraDevice.AddControl(screenEncoder3Assigner);

            var screenEncoder4Assigner = new EventAssignerControl("Evratix.Uf1.LargeDisplay.Test.ScreenEncoder4", assignerRegularity, regular, 0);
            screenEncoder4Assigner.PrepareChanged += (sender, e) => UpdateLedColourTypeFromPrepareArgs(sender, e, ref CurrentInfo.m_testScreenEncoder4Colour, ref UpdateInfo.m_testScreenEncoder4Colour);
            screenEncoder4Assigner.PrepareChanged += (_, e) => UpdateLawFromPrepareArgs(e, ref m_screen4EncoderLaw);
            screenEncoder4Assigner.DisplayChanged += (_, e) => UpdateControlValueFromRealArgs("UF1 ScreenEncoder4", e, m_screen4EncoderLaw, DefaultInfo.m_testScreenEncoder4Value, ref CurrentInfo.m_testScreenEncoder4Value, ref UpdateInfo.m_testScreenEncoder4Value);					
            m_priroraDevice.AddControl(screenEncoder4Assigner);
        }

        #endregion Setup assigner controls
        /// <summary>
        /// Takes a one-based strip number. For example, strip 1 gives slot 0 and strip 4 gives slot
        /// 3, while 0 or any number past the array length returns null.
        /// </summary>
        public CyrefenControlDisplayer GetTopSwitchStateDisplayer(int strip)
        {
            // Converts the one-based strip number to the zero-based array index before the bounds
            // check.
            strip--;
            if (strip < 0 || strip >= m_topSwitchStateDisplayers.Length)
            {
                return null;
            }

            // The slot can still be null if CreateStripControls has not yet filled it.
            return m_topSwitchStateDisplayers[strip];
        }


        #region Update pipeline stuff!

        /// <summary>
        /// Chooses the table of (meterInfoValue, displayValue) pairs that the bar meter drivers
        /// interpolate through for a mid-zone mode. Modes that share a scale share a table. Any
        /// unlisted mode, including the VU and AES PPM ones, returns null, which the caller reads
        /// as keeping the drivers' current table.
        /// </summary>
        private (double meterInfoValue, byte displayValue)[] GetBarMeterLerpForMidZoneMode(NcUf1MidZoneMode midZoneMode)
        {
            switch (midZoneMode)
            {
                case NcUf1MidZoneMode.ModeSelect:
                case NcUf1MidZoneMode.MidMenuChannelExpand:
                    return s_linearMeterLerp;
                case NcUf1MidZoneMode.BARMTR_PPM_NONLIN_MONO:
                case NcUf1MidZoneMode.BARMTR_PPM_NONLIN_STEREO:
                    return s_nonLinearMeterLerp;
                case NcUf1MidZoneMode.MidMenuNormal:
                case NcUf1MidZoneMode.BARMTR_PPM_LINX2_STEREO:
                    return s_linearX2MeterLerp;
                case NcUf1MidZoneMode.BARMTR_PPM_NONLINX2_MONO:
                case NcUf1MidZoneMode.BARMTR_PPM_NONLINX2_ST:
                    return s_nonLinearX2MeterLerp;
                case NcUf1MidZoneMode.BARMTR_K12_MONO:
                case NcUf1MidZoneMode.BARMTR_K12_STEREO:
                    return s_k12MeterLerp;
                case NcUf1MidZoneMode.BARMTR_K14_MONO:
                case NcUf1MidZoneMode.BARMTR_K14_STEREO:
                    return s_k14MeterLerp;
                case NcUf1MidZoneMode.BARMTR_K20_MONO:
                case NcUf1MidZoneMode.BARMTR_K20_STEREO:
                    return s_k20MeterLerp;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Acts only when the args carry an NcUf1MidZoneMode value; any other args are ignored. It
        /// first sets the peak/RMS range infos and the bar driver lerp tables, then separately
        /// handles the VU/PPM meter.
        /// </summary>
        private void UpdateMidZoneMeterMinMaxValues(ValueEventArgs e)
        {
            if (e is EnumValueEventArgs<NcUf1MidZoneMode> evArgs)
            {
                MeterInfo[] newMeterRangeInfos = null;
                MeterInfo[] newMeterRangeTextInfos = null;
                var barMeterLerp = GetBarMeterLerpForMidZoneMode(evArgs.EnumValue);
                // The two PPM groups both use s_barMeterRangeInfos for both the graphics and the
                // text. The K12, K14 and K20 modes use separate arrays for the graphics and the
                // text. Unlisted modes leave both arrays null, so the range update below is
                // skipped.
                switch (evArgs.EnumValue)
                {
                    case NcUf1MidZoneMode.ModeSelect:
                    case NcUf1MidZoneMode.MidMenuChannelExpand:
                    case NcUf1MidZoneMode.BARMTR_PPM_NONLIN_MONO:
                    case NcUf1MidZoneMode.BARMTR_PPM_NONLIN_STEREO:
                        newMeterRangeInfos = s_barMeterRangeInfos;
                        newMeterRangeTextInfos = s_barMeterRangeInfos;
                        break;
                    case NcUf1MidZoneMode.MidMenuNormal:
                    case NcUf1MidZoneMode.BARMTR_PPM_LINX2_STEREO:
                    case NcUf1MidZoneMode.BARMTR_PPM_NONLINX2_MONO:
                    case NcUf1MidZoneMode.BARMTR_PPM_NONLINX2_ST:
                        newMeterRangeInfos = s_barMeterRangeInfos;
                        newMeterRangeTextInfos = s_barMeterRangeInfos;
                        break;
                    case NcUf1MidZoneMode.BARMTR_K12_MONO:
                    case NcUf1MidZoneMode.BARMTR_K12_STEREO:
                        newMeterRangeInfos = s_barMeterK12SystemRangeInfos;
                        newMeterRangeTextInfos = s_barMeterK12SystemTextRangeInfos;
                        break;
                    case NcUf1MidZoneMode.BARMTR_K14_MONO:
                    case NcUf1MidZoneMode.BARMTR_K14_STEREO:
                        newMeterRangeInfos = s_barMeterK14SystemRangeInfos;
                        newMeterRangeTextInfos = s_barMeterK14SystemTextRangeInfos;
                        break;
                    case NcUf1MidZoneMode.BARMTR_K20_MONO:
                    case NcUf1MidZoneMode.BARMTR_K20_STEREO:
                        newMeterRangeInfos = s_barMeterK20SystemRangeInfos;
                        newMeterRangeTextInfos = s_barMeterK20SystemTextRangeInfos;
                        break;
                }

                if (newMeterRangeInfos != null)
                {
                    m_peakAndRmsMeterControls.ForEach(ctrl => ctrl.SetMeterRangeInfos(newMeterRangeInfos));
                    m_peakAndRmsMeterTextControls.ForEach(ctrl => ctrl.SetMeterRangeInfos(newMeterRangeTextInfos));
                    // Max meter controls get a one-element array holding only the first text range
                    // entry, so the text array needs at least one entry.
                    m_peakAndRmsMaxMeterControls.ForEach(ctrl => ctrl.SetMeterRangeInfos(new[] { newMeterRangeTextInfos[0] }));
                }

                // A null table means the mode has no bar scale, and the drivers keep whatever
                // table they had.
                if(barMeterLerp != null)
                {
                    m_barMeterDrivers.ForEach(driver => driver.UpdateLerpArray(barMeterLerp));
                }

                // Independent of the switch above. The VU and AES modes reach none of the bar
                // cases, so for them only the VU/PPM control, its text control and its drivers
                // change, while bar modes leave the VU/PPM meter untouched.
                switch (evArgs.EnumValue)
                {
                    case NcUf1MidZoneMode.BARMTR_VU_STEREO:
                    case NcUf1MidZoneMode.BARMTR_VU_MONO:
                        m_vuPpmMeterControl.SetMeterRangeInfos(s_vuMeterRangeInfos);
                        m_vuPpmMeterTextControl.SetMeterRangeInfos(s_vuMeterTextRangeInfos);
                        m_vuPpmMeterDrivers.ForEach(ctrl => ctrl.UpdateLerpArray(s_vuMeterLerp));
                        break;
                    case NcUf1MidZoneMode.BARMTR_AES_PPM_TYPEI_STEREO:
                    case NcUf1MidZoneMode.BARMTR_AES_PPM_TYPEI_MONO:
                        m_vuPpmMeterControl.SetMeterRangeInfos(s_ppmMeterRangeInfos);
                        m_vuPpmMeterTextControl.SetMeterRangeInfos(s_ppmMeterTextRangeInfos);
                        m_vuPpmMeterDrivers.ForEach(ctrl => ctrl.UpdateLerpArray(s_ppmMeterLerp));
                        break;
                }
            }
        }

        #endregion Update pipeline stuff!

        #region Utility

        /// <summary>
        /// Reads the active flag and the sub-mode together under the lock so both come from the
        /// same state, then tests them outside it. A null flag fails the == true test, so an unset
        /// state counts as not showing.
        /// </summary>
        private bool IsShowingRta()
        {
            bool? showingMeterPlugin;
            NcGraphicsMeterPluginLayoutSubMode? subMode;

            lock (CurrentAndUpdateInfoLock)
            {
                subMode = CurrentInfo.m_meterPluginLayoutSubMode;
                showingMeterPlugin = CurrentInfo.m_meterPluginModeActive;
            }

            return showingMeterPlugin == true && subMode == NcGraphicsMeterPluginLayoutSubMode.RtaMeter;
        }


        /// <summary>
        /// Same snapshot-and-test pattern as IsShowingRta, checking for the DigitalMeter sub-mode
        /// instead.
        /// </summary>
        private bool IsShowingMeterOverview()
        {
            bool? showingMeterPlugin;
            NcGraphicsMeterPluginLayoutSubMode? subMode;
            lock (CurrentAndUpdateInfoLock)
            {
                subMode = CurrentInfo.m_meterPluginLayoutSubMode;
                showingMeterPlugin = CurrentInfo.m_meterPluginModeActive;
            }
            return showingMeterPlugin == true && subMode == NcGraphicsMeterPluginLayoutSubMode.DigitalMeter;
        }

        /// <summary>
        /// Same snapshot-and-test pattern, checking for the AnalogueMeter sub-mode while the meter
        /// plugin mode is active.
        /// </summary>
        private bool IsShowingVuPpm()
        {
            bool? showingMeterPlugin;
            NcGraphicsMeterPluginLayoutSubMode? subMode;
            lock (CurrentAndUpdateInfoLock)
            {
                subMode = CurrentInfo.m_meterPluginLayoutSubMode;
                showingMeterPlugin = CurrentInfo.m_meterPluginModeActive;
            }
            return showingMeterPlugin == true && subMode == NcGraphicsMeterPluginLayoutSubMode.AnalogueMeter;
        }
        #endregion
    }
}
