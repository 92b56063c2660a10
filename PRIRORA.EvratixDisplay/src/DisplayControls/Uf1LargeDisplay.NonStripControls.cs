/*
 * Builds every non-strip control for the large display and registers each one with
 * m_priroraDevice. There are three kinds: display-if-valid event controls for modes, flags,
 * strings and scales; signal meter, graph and scroll controls; and the meter drivers that feed
 * those controls. Each control is named from CtrlNamePrefix plus a fixed suffix and shares the
 * caller's regularity and regular value. Its handler or drivers are attached before it is added to
 * the device. Some drivers and controls are also kept in fields and lists, such as
 * m_rtaDisplayRtaTileMeterDriver, m_vuPpmMeterDrivers, m_barMeterDrivers and the peak and RMS
 * control lists, so other code in the class can reach them after creation.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.Graph;
using PRIRORA.DeviceManagement.IO.RawMeter;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public partial class Uf1LargeDisplay : QuanoViaControl<Uf1LargeDisplayUpdateInfo, Uf1LargeDisplayLatestValues>
    {
        /// <summary>
        /// Each call builds new control objects and appends to the class lists rather than
        /// replacing them. Per call, m_vuPpmMeterDrivers grows by 2, m_barMeterDrivers by 4, and
        /// m_peakAndRmsMeterControls, m_peakAndRmsMeterTextControls and
        /// m_peakAndRmsMaxMeterControls by 2 each.
        /// </summary>
        void CreateNonStripControls(AssignerRegularity assignerRegularity, int regular)
        {
            // One variable is reused for every simple event control. Once a control is handed to
            // the device, the variable is overwritten, so nothing later reaches an earlier control
            // through it.
            DisplayIfValidEventAssignerControl ctrl;

            // Every block repeats the same three steps: build the control from the prefix and a
            // suffix, hook its DisplayIfValidChanged handler, then register it with the device.
            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.LayerOption", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnLayerOptionChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.DawDisconnected", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnDawDisconnectedChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.IdentifyTile", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnIdentifyTileChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.LayerSelect", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnLayerSelectChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.MeterPluginMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnMeterPluginModeChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.HuiLayoutSubMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnHuiLayoutSubModeChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.McuLayoutSubMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnMcuLayoutSubModeChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.PluginLayoutSubMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnPluginLayoutSubModeChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.MeterPluginLayoutSubMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnMeterPluginLayoutSubModeChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.TopMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnTopModeChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.Timecode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnTimecodeChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.TimecodeMode", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnTimecodeModeChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.MidZoneMode", assignerRegularity, regular);
            // Two handlers on one control: the mode itself, and the meter ranges and tables it
            // selects.
            ctrl.DisplayIfValidChanged += OnMidZoneModeChanged;
            // Both methods are added to the same event, mode handler first. For an ordinary C#
            // event, handlers run in the order they were added.
            ctrl.DisplayIfValidChanged += OnMidZoneMeterMinMaxChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.ConvertTopStringsUpperCase", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnConvertTopStringsUpperCaseChanged;
            m_priroraDevice.AddControl(ctrl);

            // Builds three controls for each of eight slots, 24 in all. Names are numbered 1 to 8
            // while the data index is zero-based, so for i = 3 the names end in 3 and index is 2.
            for (int i = 1; i <= 8; ++i)
            {
                // The index must be a fresh local in each pass. A for loop has a single i shared
                // by all iterations, so lambdas capturing i would all read 9 when they later fire.
                int index = i - 1;
                ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.StringArray{i}", assignerRegularity, regular);
                // The ref-returning lambda hands UpdateStringArrayValue a reference to the
                // m_stringArray field of whatever info it is given. That lets the helper write
                // slot index in place.
                ctrl.DisplayIfValidChanged += (s, e) => UpdateStringArrayValue("StringArray", e, index, info => ref info.m_stringArray);
                m_priroraDevice.AddControl(ctrl);

                ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.StringArraySelected{i}", assignerRegularity, regular);
                // Selected and Active go through the same helper. Each passes the slot index,
                // MaxStringArrayDataCount and a reference to its own byte field:
                // m_stringArraySelect here, m_stringArrayActive below.
                ctrl.DisplayIfValidChanged += (s, e) => UpdateByteBitfieldValue("StringArraySelect", e, index, MaxStringArrayDataCount, info => ref info.m_stringArraySelect);
                m_priroraDevice.AddControl(ctrl);

                ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.StringArrayActive{i}", assignerRegularity, regular);
                ctrl.DisplayIfValidChanged += (s, e) => UpdateByteBitfieldValue("StringArrayActive", e, index, MaxStringArrayDataCount, info => ref info.m_stringArrayActive);
                m_priroraDevice.AddControl(ctrl);
            }

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.SoloActive", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnSoloActiveChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.SelAssignStr", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnSelAssignStringChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.DigitalMetersTruePeak", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnDigitalMetersTruePeakChanged;
            m_priroraDevice.AddControl(ctrl);

            // This is the only display-if-valid control in the method that also listens to
            // PrepareChanged.
            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.EQCurve", assignerRegularity, regular);
            // The curve's scale arrives with the prepare, before its points.
            ctrl.PrepareChanged += OnEQCurvePrepared;
            ctrl.DisplayIfValidChanged += OnEQGraphDataChanged;
            m_priroraDevice.AddControl(ctrl);

            // The top and bottom scale, selected band and peak hold each have their own event
            // control, separate from the two RTA meter controls built below.
            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.RtaScaleTop", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnRtaScaleTopChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.RtaScaleBottom", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnRtaScaleBottomChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.RtaSelectedBand", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnRtaSelectedBandChanged;
            m_priroraDevice.AddControl(ctrl);

            // A raw meter manager builds NumRtaBars meters that share s_rtaMinMaxMeterInfo. Its
            // meter infos and drivers go straight into the signal meter control, so the control
            // and the manager describe the same set of bars.
            var rtaDisplayRtaTileMeterDriver =
                new QuanoViaRawMeterManager(RtaMeterUpdated, NumRtaBars, s_rtaMinMaxMeterInfo);
            var rtaMeterControl = new SignalMeterAssignerControl($"{CtrlNamePrefix}.RtaMeter", assignerRegularity, regular, 0, rtaDisplayRtaTileMeterDriver.GetMeterInfos(), rtaDisplayRtaTileMeterDriver.GetMeterDrivers());
            m_priroraDevice.AddControl(rtaMeterControl);
            // Only the bar-graph manager is kept in a field. The text manager below stays local
            // and is reached only through its control and the RtaMeterTextUpdated callback.
            m_rtaDisplayRtaTileMeterDriver = rtaDisplayRtaTileMeterDriver;

            // A second manager with the same bar count and range feeds the text form of the RTA,
            // reporting through RtaMeterTextUpdated instead.
            var rtaDisplayRtaTextTileMeterDriver =
                new QuanoViaRawMeterManager(RtaMeterTextUpdated, NumRtaBars, s_rtaMinMaxMeterInfo);
            var rtaTextMeterControl = new SignalMeterAssignerControl($"{CtrlNamePrefix}.TextRtaMeter", assignerRegularity, regular, 0, rtaDisplayRtaTextTileMeterDriver.GetMeterInfos(), rtaDisplayRtaTextTileMeterDriver.GetMeterDrivers());
            m_priroraDevice.AddControl(rtaTextMeterControl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.RtaPeakHold", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += OnRtaPeakHoldChanged;
            m_priroraDevice.AddControl(ctrl);

            // Two drivers, one per channel, share s_vuMeterLerp and the VuPpmMeterUpdated
            // callback. The channel argument, 0 or 1, is the only difference between them.
            m_vuPpmMeterDrivers.Add(new RawLerpToTileMeterDriver(VuPpmMeterUpdated, 0, s_vuMeterLerp));
            m_vuPpmMeterDrivers.Add(new RawLerpToTileMeterDriver(VuPpmMeterUpdated, 1, s_vuMeterLerp));
            // ToArray copies the list as it stands at this point. The control therefore receives
            // the two drivers just added plus any entries the list already held.
            m_vuPpmMeterControl = new SignalMeterAssignerControl($"{CtrlNamePrefix}.VuPpmMeter", assignerRegularity, regular, 0, s_vuMeterRangeInfos, m_vuPpmMeterDrivers.ToArray());
            m_priroraDevice.AddControl(m_vuPpmMeterControl);

            // Both text drivers report to VuPpmMeterTextUpdated on channels 0 and 1. They take
            // -120 as their third argument, the same value given to every text driver in this
            // method.
            var dbfsTextDriver1 = new RawToTextTileMeterDriver(VuPpmMeterTextUpdated, 0, -120d);
            var dbfsTextDriver2 = new RawToTextTileMeterDriver(VuPpmMeterTextUpdated, 1, -120d);
            m_vuPpmMeterTextControl = new SignalMeterAssignerControl($"{CtrlNamePrefix}.TextVuPpmMeter", assignerRegularity, regular, 0, s_vuMeterTextRangeInfos, new TileMeterDriver[] { dbfsTextDriver1, dbfsTextDriver2 });
            m_priroraDevice.AddControl(m_vuPpmMeterTextControl);

            var barPeakMeterDriver1 = new RawLerpToTileMeterDriver(BarPeakMeterUpdated, 0, s_linearMeterLerp);
            var barPeakMeterDriver2 = new RawLerpToTileMeterDriver(BarPeakMeterUpdated, 1, s_linearMeterLerp);
            // The bar meters use s_linearMeterLerp rather than the VU lerp, and
            // s_barMeterRangeInfos for their ranges. The control goes into the peak-and-RMS
            // control list and its two drivers into m_barMeterDrivers.
            var barPeakMeter = new SignalMeterAssignerControl($"{CtrlNamePrefix}.BarPeakMeter", assignerRegularity, regular, 0, s_barMeterRangeInfos, new TileMeterDriver[] { barPeakMeterDriver1, barPeakMeterDriver2 });
            m_priroraDevice.AddControl(barPeakMeter);
            m_peakAndRmsMeterControls.Add(barPeakMeter);
            m_barMeterDrivers.Add(barPeakMeterDriver1);
            m_barMeterDrivers.Add(barPeakMeterDriver2);

            // The text form of the peak meter uses the same range infos but is stored in
            // m_peakAndRmsMeterTextControls, apart from the bar controls.
            var barPeakMeterDriverText1 = new RawToTextTileMeterDriver(BarPeakMeterTextUpdated, 0, -120d);
            var barPeakMeterDriverText2 = new RawToTextTileMeterDriver(BarPeakMeterTextUpdated, 1, -120d);
            var barPeakMeterText = new SignalMeterAssignerControl($"{CtrlNamePrefix}.TextBarPeakMeter", assignerRegularity, regular, 0, s_barMeterRangeInfos, new TileMeterDriver[] { barPeakMeterDriverText1, barPeakMeterDriverText2 });
            m_priroraDevice.AddControl(barPeakMeterText);
            m_peakAndRmsMeterTextControls.Add(barPeakMeterText);

            var barCombinedPeakLevelTextDriver = new RawToTextTileMeterDriver(BarPeakMeterCombinedPeakLevelTextUpdated, 0, -120d);
            // The combined level meter has a single driver on channel 0 and takes only the first
            // entry of s_barMeterRangeInfos. It therefore passes single values where the other
            // meters pass arrays.
            var barCombinedPeakTextMeter = new SignalMeterAssignerControl($"{CtrlNamePrefix}.TextBarPeakCombinedPeakLevelMeter", assignerRegularity, regular, 0, s_barMeterRangeInfos[0], barCombinedPeakLevelTextDriver);
            m_priroraDevice.AddControl(barCombinedPeakTextMeter);
            // The single-channel combined meters have their own list, separate from the
            // two-channel bar and text lists.
            m_peakAndRmsMaxMeterControls.Add(barCombinedPeakTextMeter);

            // Same layout as the peak meter, reporting to BarRmsMeterUpdated. Afterwards
            // m_barMeterDrivers ends with peak channel 0, peak channel 1, RMS channel 0 and RMS
            // channel 1, in that order.
            var barRmsMeterDriver1 = new RawLerpToTileMeterDriver(BarRmsMeterUpdated, 0, s_linearMeterLerp);
            var barRmsMeterDriver2 = new RawLerpToTileMeterDriver(BarRmsMeterUpdated, 1, s_linearMeterLerp);
            var barRmsMeter = new SignalMeterAssignerControl($"{CtrlNamePrefix}.BarRmsMeter", assignerRegularity, regular, 0, s_barMeterRangeInfos, new TileMeterDriver[] { barRmsMeterDriver1, barRmsMeterDriver2 });
            m_priroraDevice.AddControl(barRmsMeter);
            m_peakAndRmsMeterControls.Add(barRmsMeter);
            m_barMeterDrivers.Add(barRmsMeterDriver1);
            m_barMeterDrivers.Add(barRmsMeterDriver2);

            // Mirrors the peak text meter, with both channels reporting through
            // BarRmsMeterTextUpdated.
            var barRmsMeterDriverText1 = new RawToTextTileMeterDriver(BarRmsMeterTextUpdated, 0, -120d);
            var barRmsMeterDriverText2 = new RawToTextTileMeterDriver(BarRmsMeterTextUpdated, 1, -120d);
            var barRmsMeterText = new SignalMeterAssignerControl($"{CtrlNamePrefix}.TextBarRmsMeter", assignerRegularity, regular, 0, s_barMeterRangeInfos, new TileMeterDriver[] { barRmsMeterDriverText1, barRmsMeterDriverText2 });
            m_priroraDevice.AddControl(barRmsMeterText);
            m_peakAndRmsMeterTextControls.Add(barRmsMeterText);

            var barCombinedRmsLevelTextDriver = new RawToTextTileMeterDriver(BarRmsMeterCombinedPeakLevelTextUpdated, 0, -120d);
            var barCombinedRmsTextMeter = new SignalMeterAssignerControl($"{CtrlNamePrefix}.TextBarRmsCombinedPeakLevelMeter", assignerRegularity, regular, 0, s_barMeterRangeInfos[0], barCombinedRmsLevelTextDriver);
            m_priroraDevice.AddControl(barCombinedRmsTextMeter);
            m_peakAndRmsMaxMeterControls.Add(barCombinedRmsTextMeter);

            // The Lissajous graph takes one RawArrayMeterDriver, reporting through
            // LissajousMeterUpdated, instead of per-channel tile drivers.
            var lissajousDriver = new RawArrayMeterDriver(LissajousMeterUpdated);
            var lissajousMeter = new LissajousGraphAssignerControl($"{CtrlNamePrefix}.LissajousMeter", assignerRegularity, regular, 0, lissajousDriver);
            m_priroraDevice.AddControl(lissajousMeter);

            // Correlation and stereo balance each use one RawMeterDriver, with
            // s_normalisedMinMaxMeterInfo as their range.
            var correlationDriver = new RawMeterDriver(CorrelationUpdated);
            var correlationMeter = new SignalMeterAssignerControl($"{CtrlNamePrefix}.CorrelationMeter", assignerRegularity, regular, 0, s_normalisedMinMaxMeterInfo, correlationDriver);
            m_priroraDevice.AddControl(correlationMeter);

            var stereoBalanceDriver = new RawMeterDriver(StereoBalanceUpdated);
            var stereoBalanceMeter = new SignalMeterAssignerControl($"{CtrlNamePrefix}.StereoBalanceMeter", assignerRegularity, regular, 0, s_normalisedMinMaxMeterInfo, stereoBalanceDriver);
            m_priroraDevice.AddControl(stereoBalanceMeter);

            // This is a plain EventAssignerControl, not the display-if-valid kind, so its values
            // arrive through DisplayChanged.
            var scrollPercentageCtrl = new EventAssignerControl($"{CtrlNamePrefix}.ScrollPercentage", assignerRegularity, regular);
            // The prepare sets the law that turns the values into a percentage.
            scrollPercentageCtrl.PrepareChanged += HandleScrollbarPercentPrepared;
            scrollPercentageCtrl.DisplayChanged += HandleScrollbarPercentUpdated;
            m_priroraDevice.AddControl(scrollPercentageCtrl);

            // The analogue meter peak hold and dual format settings are the last two controls.
            // They are wired like the other display-if-valid controls, each with its own handler.
            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.AnalogueMetersPeakHold", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += HandleAnalogueMetersPeakHoldEnumChanged;
            m_priroraDevice.AddControl(ctrl);

            ctrl = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.AnalogueMetersDualFormat", assignerRegularity, regular);
            ctrl.DisplayIfValidChanged += HandleAnalogueMetersDualFormatEnumChanged;
            m_priroraDevice.AddControl(ctrl);
        }
    }
}
