using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.Graph;
using PRIRORA.DeviceManagement.IO.RawMeter;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;
using PRIRORA.Utils.Extensions;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public partial class Uf1LargeDisplay : QuanoViaControl<Uf1LargeDisplayUpdateInfo, Uf1LargeDisplayLatestValues>
    {
        /// <summary>
        /// Builds every display control that is not tied to a strip and registers it with the
        /// device. Each control shares the same assignerRegularity and regular and gets a name made
        /// from CtrlNamePrefix plus a suffix, so the suffixes must stay distinct. Handlers are
        /// attached before AddControl so none of them misses a value.
        /// </summary>
        void CreateNonStripControls(AssignerRegularity assignerRegularity, int regular)
        {
            // This one variable is reassigned for each control. That is why handlers that need the
            // control read it from the sender s and not from ctrl, which by then points at a later
            // control.
            DisplayIfValidEventAssignerControl ctrl;

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.LayerOption", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => UseOptionLayout = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.DawDisconnected", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => UseDawDisconnectedLayout = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.IdentifyTile", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => UseIdentifyTileLayout = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.LayerSelect", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => UseOptionSelectingLayout = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.MeterPluginMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => UseMeterPluginDisplayMode = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.HuiLayoutSubMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => UseHuiDisplayMode = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.McuLayoutSubMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => UseMcuDisplayMode = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.PluginLayoutSubMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => UsePluginDisplayMode = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.MeterPluginLayoutSubMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => UsePluginMeterDisplayMode = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.TopMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => UseDigitalTopMode = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.Timecode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => UseDigitalTimecode = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.TimecodeMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => UseTimecodeMode = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.MidZoneMode", assignerRegularity, regular);
            // Two handlers on one control split a single flag into two modes. When the control is
            // valid, exactly one of top or mid mode is true. When it is not valid, both are false.
            // The IsValid check comes from the sender because ctrl is reassigned later.
            ctrl.DisplayIfValidChanged += (s, e) => UseDigitalMeterTopMode = ((DisplayIfValidEventAssignerControl)s).IsValid && e.Value.ToBool();
            ctrl.DisplayIfValidChanged += (s, e) => UseDigitalMeterMidtMode = ((DisplayIfValidEventAssignerControl)s).IsValid && !e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.ConvertTopStringsUpperCase", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => ConvertUpperCaseTopString = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            // Each of the eight top strings gets three controls: its text, a selected flag and an
            // active flag.
            for (int i = 1; i <= 8; ++i)
            {
                // The lambdas below capture index, not i. A for loop variable is shared across
                // iterations, so capturing i would make every handler see its final value, 9, and
                // index past the arrays. Names run 1 to 8 and array slots 0 to 7, so StringArray3
                // writes TopStringArray[2].
                int index = i - 1;
                ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.StringArray{i}", assignerRegularity, regular);
                ctrl.DisplayIfValidChanged += (s, e) => TopStringArray[index] = e.Value.AsStringValue();
                m_priroraDevice.AddControl(ctrl);

                ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.StringArraySelected{i}", assignerRegularity, regular);
                ctrl.DisplayIfValidChanged += (s, e) => TopStringArraySelected[index] = e.Value.ToBool();
                m_priroraDevice.AddControl(ctrl);

                ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.StringArrayActive{i}", assignerRegularity, regular);
                ctrl.DisplayIfValidChanged += (s, e) => TopStringArrayActive[index] = e.Value.ToBool();
                m_priroraDevice.AddControl(ctrl);
            }

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.SoloActive", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => SoloActive = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.SelAssignStr", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => SelectedAssignString = e.Value.AsStringValue();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.DigitalMetersTruePeak", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => UseDigitalMetersTruePeak = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.EQCurve", assignerRegularity, regular);
            // A pending change to the curve is reported before its value arrives, so the curve can
            // react ahead of DisplayIfValidChanged.
            ctrl.PrepareChanged += (s, e) => OnEQCurveCoefficientPrepareChanged(); ;
            // An invalid value does not leave the old curve string in place. It is replaced by the
            // recommended default from e.Badness, turned into a string.
            ctrl.DisplayIfValidChanged += (s, e) => EQCurveCoefficientStr = ((DisplayIfValidEventAssignerControl)s).IsValid ? e.Value.AsStringValue() : e.Badness.RecommendedDefaultValue.ToString();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.RtaScaleTop", assignerRegularity, regular);
            // A true value selects the overload scale label and false selects the normal one. The
            // bottom scale below follows the same rule.
            ctrl.DisplayIfValidChanged += (s, e) => RtaTopScaleStr = e.Value.ToBool() ? RtaTopScaleOverloadString : RtaTopScaleNormalString;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.RtaScaleBottom", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => RtaBottomScaleStr = e.Value.ToBool() ? RtaBottomScaleOverloadString : RtaBottomScaleNormalString;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.RtaSelectedBand", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => RtaSelectedBandString = e.Value.AsStringValue();
            m_priroraDevice.AddControl(ctrl);

            // The meter infos and drivers come from the same manager, so the control gets exactly
            // NumRtaBars of each in matching order.
            var rtaDisplayRtaTileMeterDriver =
                new QuanoViaRawMeterManager(RtaMeterUpdated, NumRtaBars, s_rtaMinMaxMeterInfo);
            var rtaMeterControl = new SignalMeterAssignerControl($"{CtrlNamePrefix}.RtaMeter", assignerRegularity, regular, 0, rtaDisplayRtaTileMeterDriver.GetMeterInfos(), rtaDisplayRtaTileMeterDriver.GetMeterDrivers());
            m_priroraDevice.AddControl(rtaMeterControl);
            // The field is set only after the control has been added.
            m_rtaDisplayRtaTileMeterDriver = rtaDisplayRtaTileMeterDriver;

            var rtaDisplayRtaTextTileMeterDriver =
                new QuanoViaRawMeterManager(RtaMeterTextUpdated, NumRtaBars, s_rtaMinMaxMeterInfo);
            var rtaTextMeterControl = new SignalMeterAssignerControl($"{CtrlNamePrefix}.TextRtaMeter", assignerRegularity, regular, 0, rtaDisplayRtaTextTileMeterDriver.GetMeterInfos(), rtaDisplayRtaTextTileMeterDriver.GetMeterDrivers());
            m_priroraDevice.AddControl(rtaTextMeterControl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.RtaPeakHold", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => RtaPeakHoldActive = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            // The list order fixes the channel order of the control, index 0 then 1. ToArray
            // passes a copy of the list as it is now, so drivers added to m_vuPpmMeterDrivers
            // afterwards do not reach this control.
            m_vuPpmMeterDrivers.Add(new RawLerpToTileMeterDriver(VuPpmMeterUpdated, 0, s_vuMeterLerp));
            m_vuPpmMeterDrivers.Add(new RawLerpToTileMeterDriver(VuPpmMeterUpdated, 1, s_vuMeterLerp));
            m_vuPpmMeterControl = new SignalMeterAssignerControl($"{CtrlNamePrefix}.VuPpmMeter", assignerRegularity, regular, 0, s_vuMeterRangeInfos, m_vuPpmMeterDrivers.ToArray());
            m_priroraDevice.AddControl(m_vuPpmMeterControl);

            var dbfsTextDriver1 = new RawToTextTileMeterDriver(VuPpmMeterTextUpdated, 0, -120d);
            var dbfsTextDriver2 = new RawToTextTileMeterDriver(VuPpmMeterTextUpdated, 1, -120d);
            // The text variant uses its own range infos, separate from the bar version's
            // s_vuMeterRangeInfos.
            m_vuPpmMeterTextControl = new SignalMeterAssignerControl($"{CtrlNamePrefix}.TextVuPpmMeter", assignerRegularity, regular, 0, s_vuMeterTextRangeInfos, dbfsTextDriver1, dbfsTextDriver2);
            m_priroraDevice.AddControl(m_vuPpmMeterTextControl);

            var barPeakMeterDriver1 = new RawLerpToTileMeterDriver(BarPeakMeterUpdated, 0, s_linearMeterLerp);
            var barPeakMeterDriver2 = new RawLerpToTileMeterDriver(BarPeakMeterUpdated, 1, s_linearMeterLerp);
            var barPeakMeter = new SignalMeterAssignerControl($"{CtrlNamePrefix}.BarPeakMeter", assignerRegularity, regular, 0, s_barMeterRangeInfos, barPeakMeterDriver1, barPeakMeterDriver2);
            m_priroraDevice.AddControl(barPeakMeter);
            // Peak drivers go into m_barMeterDrivers before the RMS drivers added below, giving
            // the order peak 0, peak 1, RMS 0, RMS 1.
            m_peakAndRmsMeterControls.Add(barPeakMeter);
            m_barMeterDrivers.Add(barPeakMeterDriver1);
            m_barMeterDrivers.Add(barPeakMeterDriver2);

            var barPeakMeterDriverText1 = new RawToTextTileMeterDriver(BarPeakMeterTextUpdated, 0, -120d);
            var barPeakMeterDriverText2 = new RawToTextTileMeterDriver(BarPeakMeterTextUpdated, 1, -120d);
            var barPeakMeterText = new SignalMeterAssignerControl($"{CtrlNamePrefix}.TextBarPeakMeter", assignerRegularity, regular, 0, s_barMeterRangeInfos, barPeakMeterDriverText1, barPeakMeterDriverText2);
            m_priroraDevice.AddControl(barPeakMeterText);
            m_peakAndRmsMeterTextControls.Add(barPeakMeterText);

            // Both combined-level text meters are collected in m_peakAndRmsMaxMeterControls, apart
            // from the two-channel peak and RMS controls.
            var barCombinedPeakLevelTextDriver = new RawToTextTileMeterDriver(BarPeakMeterCombinedPeakLevelTextUpdated, 0, -120d);
            // This is a single-channel meter, so it gets only the first bar range info to match
            // its one driver.
            var barCombinedPeakTextMeter = new SignalMeterAssignerControl($"{CtrlNamePrefix}.TextBarPeakCombinedPeakLevelMeter", assignerRegularity, regular, 0, new[] { s_barMeterRangeInfos[0] }, barCombinedPeakLevelTextDriver);
            m_priroraDevice.AddControl(barCombinedPeakTextMeter);
            m_peakAndRmsMaxMeterControls.Add(barCombinedPeakTextMeter);

            var barRmsMeterDriver1 = new RawLerpToTileMeterDriver(BarRmsMeterUpdated, 0, s_linearMeterLerp);
            var barRmsMeterDriver2 = new RawLerpToTileMeterDriver(BarRmsMeterUpdated, 1, s_linearMeterLerp);
            var barRmsMeter = new SignalMeterAssignerControl($"{CtrlNamePrefix}.BarRmsMeter", assignerRegularity, regular, 0, s_barMeterRangeInfos, barRmsMeterDriver1, barRmsMeterDriver2);
            m_priroraDevice.AddControl(barRmsMeter);
            m_peakAndRmsMeterControls.Add(barRmsMeter);
            m_barMeterDrivers.Add(barRmsMeterDriver1);
            m_barMeterDrivers.Add(barRmsMeterDriver2);

            var barRmsMeterDriverText1 = new RawToTextTileMeterDriver(BarRmsMeterTextUpdated, 0, -120d);
            var barRmsMeterDriverText2 = new RawToTextTileMeterDriver(BarRmsMeterTextUpdated, 1, -120d);
            var barRmsMeterText = new SignalMeterAssignerControl($"{CtrlNamePrefix}.TextBarRmsMeter", assignerRegularity, regular, 0, s_barMeterRangeInfos, barRmsMeterDriverText1, barRmsMeterDriverText2);
            m_priroraDevice.AddControl(barRmsMeterText);
            m_peakAndRmsMeterTextControls.Add(barRmsMeterText);

            var barCombinedRmsLevelTextDriver = new RawToTextTileMeterDriver(BarRmsMeterCombinedPeakLevelTextUpdated, 0, -120d);
            var barCombinedRmsTextMeter = new SignalMeterAssignerControl($"{CtrlNamePrefix}.TextBarRmsCombinedPeakLevelMeter", assignerRegularity, regular, 0, s_barMeterRangeInfos[0], barCombinedRmsLevelTextDriver);
            m_priroraDevice.AddControl(barCombinedRmsTextMeter);
            m_peakAndRmsMaxMeterControls.Add(barCombinedRmsTextMeter);

            // The Lissajous graph takes an array driver rather than per-channel drivers.
            var lissajousDriver = new RawArrayMeterDriver(LissajousMeterUpdated);
            var lissajousMeter = new LissajousGraphAssignerControl($"{CtrlNamePrefix}.LissajousMeter", assignerRegularity, regular, 0, lissajousDriver);
            m_priroraDevice.AddControl(lissajousMeter);

            var correlationDriver = new RawMeterDriver(CorrelationUpdated);
            // Correlation and stereo balance share the same normalised min-max info, so both
            // report on one scale.
            var correlationMeter = new SignalMeterAssignerControl($"{CtrlNamePrefix}.CorrelationMeter", assignerRegularity, regular, 0, s_normalisedMinMaxMeterInfo, correlationDriver);
            m_priroraDevice.AddControl(correlationMeter);

            var stereoBalanceDriver = new RawMeterDriver(StereoBalanceUpdated);
            var stereoBalanceMeter = new SignalMeterAssignerControl($"{CtrlNamePrefix}.StereoBalanceMeter", assignerRegularity, regular, 0, s_normalisedMinMaxMeterInfo, stereoBalanceDriver);
            m_priroraDevice.AddControl(stereoBalanceMeter);

            // This is a plain EventAssignerControl, not a DisplayIfValid one, so its value is
            // taken through DisplayChanged.
            var scrollPercentageCtrl = new EventAssignerControl($"{CtrlNamePrefix}.ScrollPercentage", assignerRegularity, regular);
            scrollPercentageCtrl.PrepareChanged += (s, e) => PluginScrollPosition = 0;
            // The mask clears the sign bit, so the scroll position is never negative. For example,
            // -1 (0xFFFFFFFF) becomes 2147483647, and 0x80000005 becomes 5. PrepareChanged resets
            // the position to 0 before each new value.
            scrollPercentageCtrl.DisplayChanged += (s, e) => PluginScrollPosition = e.Value.AsIntegerValue() & 0x7FFFFFFF;
            m_priroraDevice.AddControl(scrollPercentageCtrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.AnalogueMetersPeakHold", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => AnalogueMetersPeakHold = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.AnalogueMetersDualFormat", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += (s, e) => AnalogueMetersDualFormat = e.Value.ToBool();
            m_priroraDevice.AddControl(ctrl);
        }
    }
}
