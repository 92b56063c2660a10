/*
 * Drives a small LCD tile. The constructor registers assigner controls whose event handlers record
 * new values into CurrentInfo and UpdateInfo through base helpers, and meter drivers call back
 * into per-meter methods. DoDisplayUpdate receives the pending UpdateInfo, where a null field
 * means no change, together with the retained latest values. In test mode it draws boxes and bars
 * directly on m_quanoVia. Otherwise it stores each changed field and queues an NcGraphicsSet
 * serial message that starts with SmallScreenGroupId and a field byte. The low bar combines two
 * steps: a prepare step stores a law and a display mode, and a value step turns LED states or real
 * values into a 16-bit field.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DisplayUtils;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    /// <summary>
    /// The first generic argument is the pending-change type, whose fields are nullable values,
    /// arrays or strings left null when unchanged. The second is the retained-state type that
    /// DoDisplayUpdate both reads and writes.
    /// </summary>
    public class Uf1SmallDisplay : QuanoViaControl<Uf1SmallDisplayUpdateInfo, Uf1SmallDisplayLatestValues>
    {
        /// <summary>
        /// Static, so every instance logs through one source. The truncation warnings and the
        /// unexpected-args warning use Warning level, and the send traces use Verbose.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Uf1SmallDisplay", SourceLevels.Warning);

        /// <summary>
        /// Written by the test strip encoder's prepare handler through UpdateLawFromPrepareArgs by
        /// ref, and read by its display handler. The lambda reads the field when it runs, so the
        /// most recent prepared law is used. It starts null until the first prepare.
        /// </summary>
        private ILaw m_stripEncoderLaw;
        /// <summary>
        /// Same pattern as m_stripEncoderLaw, for the test fader's prepare and display handlers.
        /// </summary>
        private ILaw m_faderLaw;

        /// <summary>
        /// Law that maps low bar real values to a control position. It is rebuilt on every prepare
        /// of the LowBarValue control and is null when the prepare args are not
        /// RealPrepareEventArgs. It is read and written only under m_barValuesLock.
        /// </summary>
        private ILaw m_barValueLaws;
        /// <summary>
        /// Last prepare args of the LowBarValue control. LowBarValueUpdated keeps them so it can
        /// test whether a real value sits at the null point.
        /// </summary>
        private PrepareEventArgs m_barValuePrepareData;
        /// <summary>
        /// Guards the two bar fields above. It is separate from CurrentAndUpdateInfoLock, and
        /// neither bar method holds both locks at once.
        /// </summary>
        private readonly object m_barValuesLock = new object();

        /// <summary>
        /// Twelve levels, one for each HUI segment number 1 to 12, each converted to dB by
        /// HuiSegmentsToDb. The same info is passed for both legs of the HUI/MCU meter.
        /// </summary>
        private static readonly MeterInfo s_huiMcuMeterInfo = new MeterInfo
        {
            Name = "UF1 SMALL LCD HUI MCU",
            Segments = Enumerable.Range(1, 12).Select(segment => SignalMeterAssignerControl.HuiSegmentsToDb(segment)).ToArray(),
        };

        /// <summary>
        /// Level table built by BuildChannelDynamicsMeterSegmentLevels from fixed dB steps, a zero
        /// level and a set of fractions. It is shared by the channel-strip compressor and gate
        /// meters.
        /// </summary>
        private static readonly MeterInfo s_channelDynamicsMeterInfo = new MeterInfo
        {
            Name = "UF1 SMALL LCD ChanStrip Dynamics",
            Segments = BuildChannelDynamicsMeterSegmentLevels(new[] { -20.0, -14.0, -10.0, -6.0, -3.0 }, 0.0, new[] { 0.225, 0.450, 0.675, 0.9 }),
        };

        /// <summary>
        /// Index 0 gives (0 - 30) * 2 = -60, index 29 gives -2 and index 30 gives 0. The 31 levels
        /// therefore run from -60 to 0 in 2 dB steps.
        /// </summary>
        private static readonly MeterInfo s_signalMeterInfo = new MeterInfo
        {
            Name = "UF1 SMALL LCD ChanStrip Signal",

            // The UF1 Small display supports 31 segment values. The plugin goes from -60 to +10dB so 
            // set the level to map onto the meter segments.
            Segments = Enumerable.Range(0, 31).Select(curIndex => (curIndex - 30) * 2.0).ToArray()
        };

        /// <summary>
        /// Written as the first byte of every message this class queues.
        /// </summary>
        private const byte SmallScreenGroupId = 0;

        /// <summary>
        /// The Send...String methods check text against these limits. Longer text is truncated and
        /// a warning is logged. SendGraphicsLowString checks against MidiCcLowStringMaxLength (22).
        /// </summary>
        public const int TopStringMaxLength = 16;
        private const int TrackNameMaxLength = 8;
        private const int FaderGainStringMaxLength = 10;
        public const int StandardLowZoneMaxLength = 19;
        public const int MidiCcLowStringMaxLength = 22;
        private const int ChanSlotStringMaxLength = 3;
        public const int ChannelTypeStringMaxLength = 4;

        /// <summary>
        /// Not passed to priroraDevice.AddControl, so it is reachable only through this property.
        /// Its DisplayIfValidChanged handler feeds m_topStrSel.
        /// </summary>
        public CyrefenControlDisplayer TopSwitchStateDisplayer { get; private set; }

        /// <summary>
        /// Every control name registered here starts with this prefix, for example
        /// Evratix.Uf1.SmallDisplay.Test.Fader.
        /// </summary>
        private const string CtrlNamePrefix = "Evratix.Uf1.SmallDisplay";
        /// <summary>
        /// Handed to the bus compressor percentage driver as its minimum and maximum arguments, so
        /// the range runs from 0.0 down to -20.0.
        /// </summary>
        private const double BusCompMeterMinLevel = 0.0;
        private const double BusCompMeterMaxLevel = -20.0;

        /// <summary>
        /// Registers the test controls first, then the normal ones. Both sets stay registered.
        /// DoDisplayUpdate decides from latestValues.TestModeActive which pending fields it acts
        /// on.
        /// </summary>
        public Uf1SmallDisplay(PriroraDevice priroraDevice, QuanoVia quanoVia, AssignerRegularity assignerRegularity, int regular) :
            base(priroraDevice, quanoVia, CtrlNamePrefix, assignerRegularity, regular)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Created Uf1SmallDisplay");

            CreateTestModeControls(priroraDevice, assignerRegularity, regular);
            CreateNonTestModeControls(priroraDevice, assignerRegularity, regular);
        }

        /// <summary>
        /// Each handler passes the matching DefaultInfo value and ref fields of CurrentInfo and
        /// UpdateInfo to a base helper. DoDisplayUpdate later reads those UpdateInfo fields in its
        /// test branch.
        /// </summary>
        private void CreateTestModeControls(PriroraDevice priroraDevice, AssignerRegularity assignerRegularity, int regular)
        {
            var testFootSwitchA = new EventAssignerControl(CtrlNamePrefix + ".Test.FootSwitchA", assignerRegularity, regular, SmallScreenGroupId);
            testFootSwitchA.DisplayChanged += (_, e) => UpdateLedColourTypeFromLedArgs("Test footswitch A", e, DefaultInfo.m_testFootSwitchA, ref CurrentInfo.m_testFootSwitchA, ref UpdateInfo.m_testFootSwitchA);
            priroraDevice.AddControl(testFootSwitchA);

            var testFootSwitchB = new EventAssignerControl(CtrlNamePrefix + ".Test.FootSwitchB", assignerRegularity, regular, SmallScreenGroupId);
            testFootSwitchB.DisplayChanged += (_, e) => UpdateLedColourTypeFromLedArgs("Test footswitch B", e, DefaultInfo.m_testFootSwitchB, ref CurrentInfo.m_testFootSwitchB, ref UpdateInfo.m_testFootSwitchB);
            priroraDevice.AddControl(testFootSwitchB);

            var testStripEncoder = new EventAssignerControl($"{CtrlNamePrefix}.Test.StripEncoder", assignerRegularity, regular, SmallScreenGroupId);
            // Two prepare handlers run on each prepare. The first records the colour and the
            // second replaces m_stripEncoderLaw. The display handler maps values through that law,
            // so a value that arrives before any prepare uses the initial null law.
            testStripEncoder.PrepareChanged += (sender, e) => UpdateLedColourTypeFromPrepareArgs(sender, e, ref CurrentInfo.m_testStripEncoderColour, ref UpdateInfo.m_testStripEncoderColour);
            testStripEncoder.PrepareChanged += (_, e) => UpdateLawFromPrepareArgs(e, ref m_stripEncoderLaw);
            testStripEncoder.DisplayChanged += (_, e) => UpdateControlValueFromRealArgs("UF1 StripEncoder", e, m_stripEncoderLaw, DefaultInfo.m_testStripEncoderValue, ref CurrentInfo.m_testStripEncoderValue, ref UpdateInfo.m_testStripEncoderValue);
            priroraDevice.AddControl(testStripEncoder);

            var testFader = new EventAssignerControl($"{CtrlNamePrefix}.Test.Fader", assignerRegularity, regular, SmallScreenGroupId);
            // The fader follows the same prepare-then-display wiring as the strip encoder, with
            // m_faderLaw.
            testFader.PrepareChanged += (sender, e) => UpdateLedColourTypeFromPrepareArgs(sender, e, ref CurrentInfo.m_testStripFaderColour, ref UpdateInfo.m_testStripFaderColour);
            testFader.PrepareChanged += (_, e) => UpdateLawFromPrepareArgs(e, ref m_faderLaw);
            testFader.DisplayChanged += (_, e) => UpdateControlValueFromRealArgs("Test fader", e, m_faderLaw, DefaultInfo.m_testStripFaderValue, ref CurrentInfo.m_testStripFaderValue, ref UpdateInfo.m_testStripFaderValue);
            priroraDevice.AddControl(testFader);
        }

        /// <summary>
        /// Every control here uses SmallScreenGroupId and routes its event to a base helper that
        /// writes one field of CurrentInfo and UpdateInfo. Those field names are the ones
        /// DoDisplayUpdate checks in its non-test branch.
        /// </summary>
        private void CreateNonTestModeControls(PriroraDevice priroraDevice, AssignerRegularity assignerRegularity, int regular)
        {
            var layerOption = new DisplayIfValidEventAssignerControl(CtrlNamePrefix + ".LayerOption", assignerRegularity, regular, SmallScreenGroupId);
            // Layer option changes always force a layout mode resend in DoDisplayUpdate, and the
            // three sub-mode controls below depend on the current layer option.
            layerOption.DisplayIfValidChanged += (sender, e) => UpdateEnumFromEnumValueEventArgs("LayoutOption", e, DefaultInfo.m_layerOption, ref CurrentInfo.m_layerOption, ref UpdateInfo.m_layerOption);
            priroraDevice.AddControl(layerOption);

            var topMode = new DisplayIfValidEventAssignerControl(CtrlNamePrefix + ".TopMode", assignerRegularity, regular, SmallScreenGroupId);
            topMode.DisplayIfValidChanged += (sender, e) => UpdateEnumFromEnumValueEventArgs("TopMode", e, DefaultInfo.m_topMode, ref CurrentInfo.m_topMode, ref UpdateInfo.m_topMode);
            priroraDevice.AddControl(topMode);

            var huiLayoutSubMode = new DisplayIfValidEventAssignerControl(CtrlNamePrefix + ".HuiLayoutSubMode", assignerRegularity, regular, SmallScreenGroupId);
            huiLayoutSubMode.DisplayIfValidChanged += (sender, e) => UpdateEnumFromEnumValueEventArgs("HuiLayoutSubMode", e, DefaultInfo.m_huiLayoutSubMode, ref CurrentInfo.m_huiLayoutSubMode, ref UpdateInfo.m_huiLayoutSubMode);
            priroraDevice.AddControl(huiLayoutSubMode);

            var mcuLayoutSubMode = new DisplayIfValidEventAssignerControl(CtrlNamePrefix + ".McuLayoutSubMode", assignerRegularity, regular, SmallScreenGroupId);
            mcuLayoutSubMode.DisplayIfValidChanged += (sender, e) => UpdateEnumFromEnumValueEventArgs("McuLayoutSubMode", e, DefaultInfo.m_mcuLayoutSubMode, ref CurrentInfo.m_mcuLayoutSubMode, ref UpdateInfo.m_mcuLayoutSubMode);
            priroraDevice.AddControl(mcuLayoutSubMode);

            var pluginLayoutSubMode = new DisplayIfValidEventAssignerControl(CtrlNamePrefix + ".PluginLayoutSubMode", assignerRegularity, regular, SmallScreenGroupId);
            pluginLayoutSubMode.DisplayIfValidChanged += (sender, e) => UpdateEnumFromEnumValueEventArgs("PluginLayoutSubMode", e, DefaultInfo.m_pluginLayoutSubMode, ref CurrentInfo.m_pluginLayoutSubMode, ref UpdateInfo.m_pluginLayoutSubMode);
            priroraDevice.AddControl(pluginLayoutSubMode);

            var dawDisconnected = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.DawDisconnected", assignerRegularity, regular, SmallScreenGroupId);
            // The DAW disconnected flag and the identify flag both feed SendGraphicsLayoutMode,
            // where identify takes priority over any message screen.
            dawDisconnected.DisplayIfValidChanged += (sender, e) => UpdateBoolFromLedOrBoolArgs("DawDisconnected", e, DefaultInfo.m_dawDisconnected, ref CurrentInfo.m_dawDisconnected, ref UpdateInfo.m_dawDisconnected);
            priroraDevice.AddControl(dawDisconnected);

            var identifyActive = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.IdentifyTile", assignerRegularity, regular, SmallScreenGroupId);
            identifyActive.DisplayIfValidChanged += (sender, e) => UpdateBoolFromLedOrBoolArgs("IdentifyTile", e, DefaultInfo.m_identifyActive, ref CurrentInfo.m_identifyActive, ref UpdateInfo.m_identifyActive);
            priroraDevice.AddControl(identifyActive);

            var dimWhenMidZoneHighlightOff = new DisplayIfValidEventAssignerControl(CtrlNamePrefix + ".DimWhenMidZoneHighlightOff", assignerRegularity, regular, SmallScreenGroupId);
            dimWhenMidZoneHighlightOff.DisplayIfValidChanged += (sender, e) => UpdateBoolFromLedOrBoolArgs("DimWhenMidZoneHighlightOff", e, DefaultInfo.m_dimWhenMidZoneHighlightOff, ref CurrentInfo.m_dimWhenMidZoneHighlightOff, ref UpdateInfo.m_dimWhenMidZoneHighlightOff);
            priroraDevice.AddControl(dimWhenMidZoneHighlightOff);

            var prePost = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.PreOrPost", assignerRegularity, regular, SmallScreenGroupId);
            prePost.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs("PrePost", e, DefaultInfo.m_prePost, ref CurrentInfo.m_prePost, ref UpdateInfo.m_prePost);
            priroraDevice.AddControl(prePost);

            var topMute = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.TopMute", assignerRegularity, regular, SmallScreenGroupId);
            topMute.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs("TopMute", e, DefaultInfo.m_topMute, ref CurrentInfo.m_topMute, ref UpdateInfo.m_topMute);
            priroraDevice.AddControl(topMute);

            TopSwitchStateDisplayer = new CyrefenControlDisplayer();
            // Writes m_topStrSel, which DoDisplayUpdate sends on its own as TopStrSel.
            TopSwitchStateDisplayer.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs("TopStrSel", e, DefaultInfo.m_topStrSel, ref CurrentInfo.m_topStrSel, ref UpdateInfo.m_topStrSel);

            var midZoneHighlighted = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.MidZoneHighlighted", assignerRegularity, regular, SmallScreenGroupId);
            midZoneHighlighted.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs("MidZoneHighlighted", e, DefaultInfo.m_midZoneHighlighted, ref CurrentInfo.m_midZoneHighlighted, ref UpdateInfo.m_midZoneHighlighted);
            priroraDevice.AddControl(midZoneHighlighted);

            var rec = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.Rec", assignerRegularity, regular, SmallScreenGroupId);
            rec.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs("Rec", e, DefaultInfo.m_rec, ref CurrentInfo.m_rec, ref UpdateInfo.m_rec);
            priroraDevice.AddControl(rec);

            var topZoneOn = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.TopZoneOn", assignerRegularity, regular, SmallScreenGroupId);
            topZoneOn.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs("TopZoneOn", e, DefaultInfo.m_topZoneOn, ref CurrentInfo.m_topZoneOn, ref UpdateInfo.m_topZoneOn);
            priroraDevice.AddControl(topZoneOn);

            var midZoneOn = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.MidZoneOn", assignerRegularity, regular, SmallScreenGroupId);
            midZoneOn.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs("MidZoneOn", e, DefaultInfo.m_midZoneOn, ref CurrentInfo.m_midZoneOn, ref UpdateInfo.m_midZoneOn);
            priroraDevice.AddControl(midZoneOn);

            var autoModes = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.AutoMode", assignerRegularity, regular, SmallScreenGroupId);
            // The DAW enum is stored in UpdateInfo as received, and DoDisplayUpdate converts it to
            // the graphics enum before sending.
            autoModes.DisplayIfValidChanged += (_, e) => UpdateEnumFromEnumValueEventArgs("UF1 AutoMode", e, DefaultInfo.m_dawAutoModeValues, ref CurrentInfo.m_dawAutoModeValues, ref UpdateInfo.m_dawAutoModeValues);
            priroraDevice.AddControl(autoModes);

            var autoStatusValues = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.AutoStatus", assignerRegularity, regular, SmallScreenGroupId);
            autoStatusValues.DisplayIfValidChanged += (sender, e) => UpdateEnumFromEnumValueEventArgs("UF1 AutoStatus", e, DefaultInfo.m_dawAutoStatusValues, ref CurrentInfo.m_dawAutoStatusValues, ref UpdateInfo.m_dawAutoStatusValues);
            priroraDevice.AddControl(autoStatusValues);

            // Hui and Mcu Meter
            var huiMcuLeftMeterDriver = new QuanoViaSegmentedTileMeterDriver(s_huiMcuMeterInfo.Segments, HuiMcuMeterValueUpdated, stripIndex: 0, leg: 0, gainReductionMeter: false);
            var huiMcuRightMeterDriver = new QuanoViaSegmentedTileMeterDriver(s_huiMcuMeterInfo.Segments, HuiMcuMeterValueUpdated, stripIndex: 0, leg: 1, gainReductionMeter: false);
            var hui_mcu_MeterAssignerControls = new SignalMeterAssignerControl(
                $"{CtrlNamePrefix}.HuiMcuMeter",
                assignerRegularity,
                regular,
                SmallScreenGroupId,
                new[] { s_huiMcuMeterInfo, s_huiMcuMeterInfo },
                new TileMeterDriver[] { huiMcuLeftMeterDriver, huiMcuRightMeterDriver });
            priroraDevice.AddControl(hui_mcu_MeterAssignerControls);

            // Specific meters for the channel strip
            var signalLeftMeterDriver = new QuanoViaSegmentedTileMeterDriver(s_signalMeterInfo.Segments, SignalMeterUpdated, stripIndex: 0, leg: 0, gainReductionMeter: false, peakMeterOffSegmentValue: 255);
            var signalRightMeterDriver = new QuanoViaSegmentedTileMeterDriver(s_signalMeterInfo.Segments, SignalMeterUpdated, stripIndex: 0, leg: 1, gainReductionMeter: false, peakMeterOffSegmentValue: 255);

            var signalMeterAssignerControls = new SignalMeterAssignerControl(
                $"{CtrlNamePrefix}.PluginSignalMeter",
                assignerRegularity,
                regular,
                SmallScreenGroupId,
                new[] { s_signalMeterInfo, s_signalMeterInfo },
                new TileMeterDriver[] { signalLeftMeterDriver, signalRightMeterDriver });
            priroraDevice.AddControl(signalMeterAssignerControls);

            // ChanStrip
            var chanStripCompMeterDriver = new QuanoViaSegmentedTileMeterDriver(
                s_channelDynamicsMeterInfo.Segments,
                ChanStripCompMeterUpdated,
                stripIndex: 0,
                leg: 0,
                gainReductionMeter: true);
            var chanStripCompMeterAssignerControl = new CompMeterAssignerControl(
                CtrlNamePrefix + ".ChanStripCompMeter",
                assignerRegularity,
                regular,
                SmallScreenGroupId,
                s_channelDynamicsMeterInfo,
                chanStripCompMeterDriver);
            priroraDevice.AddControl(chanStripCompMeterAssignerControl);

            var chanStripGateMeterDriver = new QuanoViaSegmentedTileMeterDriver(
                s_channelDynamicsMeterInfo.Segments,
                ChanStripGateMeterUpdated,
                stripIndex: 0,
                leg: 0,
                gainReductionMeter: true);
            var chanStripGateMeterAssignerControl = new GateMeterAssignerControl(
                CtrlNamePrefix + ".ChanStripGateMeter",
                assignerRegularity,
                regular,
                SmallScreenGroupId,
                s_channelDynamicsMeterInfo,
                chanStripGateMeterDriver);
            priroraDevice.AddControl(chanStripGateMeterAssignerControl);

            // Busses
            var busCompMeterDriver = new QuanoViaPercentageTileMeterDriver(
                BusCompMeterMinLevel,
                BusCompMeterMaxLevel,
                BusCompMeterUpdated,
                stripIndex: 0,
                leg: 0);
            // The same driver object is passed in both trailing positions of this constructor.
            var busCompMeterAssignerControl = new CompMeterAssignerControl(
                CtrlNamePrefix + ".BusCompMeter",
                assignerRegularity,
                regular,
                SmallScreenGroupId,
                busCompMeterDriver,
                busCompMeterDriver);
            priroraDevice.AddControl(busCompMeterAssignerControl);

            var lowZoneModes = new DisplayIfValidEventAssignerControl(CtrlNamePrefix + ".LowZoneMode", assignerRegularity, regular, SmallScreenGroupId);
            // Together with the bar display mode taken from LowBarValue prepare args, this decides
            // the single low zone mode byte sent by SendLowZoneModes.
            lowZoneModes.DisplayIfValidChanged += (_, e) => UpdateEnumFromEnumValueEventArgs("UF1 LowZoneMode", e, DefaultInfo.m_lowZoneModes, ref CurrentInfo.m_lowZoneModes, ref UpdateInfo.m_lowZoneModes);
            priroraDevice.AddControl(lowZoneModes);

            var lowZoneColours = new DisplayIfValidEventAssignerControl(CtrlNamePrefix + ".LowZoneColour", assignerRegularity, regular, SmallScreenGroupId);
            lowZoneColours.DisplayIfValidChanged += (_, e) => UpdateEnumFromEnumValueEventArgs("Uf1SmallDisplayLowZoneColour", e, DefaultInfo.m_lowZoneColours, ref CurrentInfo.m_lowZoneColours, ref UpdateInfo.m_lowZoneColours);
            m_priroraDevice.AddControl(lowZoneColours);

            // Prepare and value events go to LowBarValuePrepared and LowBarValueUpdated. The
            // prepare step sets the law and the display mode that the value step relies on.
            var lowBarValue = new EventAssignerControl(CtrlNamePrefix + ".LowBarValue", assignerRegularity, regular, SmallScreenGroupId);
            lowBarValue.PrepareChanged += (sender, e) => LowBarValuePrepared(e);
            lowBarValue.DisplayChanged += (sender, e) => LowBarValueUpdated(e);
            priroraDevice.AddControl(lowBarValue);

            // Text is limited to TopStringMaxLength at the control and again in
            // SendGraphicsTopString.
            var topString = new LegendOrLabelEventAssignerControl(
                $"{CtrlNamePrefix}.TopString",
                assignerRegularity,
                regular,
                SmallScreenGroupId,
                textMaxLength: TopStringMaxLength);
            topString.LegendOrLabelChanged += (_, e) => UpdateStringFromTextArgs("TopString", e, DefaultInfo.m_topStringValues, ref CurrentInfo.m_topStringValues, ref UpdateInfo.m_topStringValues);
            priroraDevice.AddControl(topString);

            // The control raises text and a dB flag as separate events. DoDisplayUpdate ORs this
            // flag with the fader gain flag into one DbLabelOn message.
            var trackNameString = new CyrefenLabelControl($"{CtrlNamePrefix}.TrackName", assignerRegularity, regular, SmallScreenGroupId, splitOutDbUnits: true);
            trackNameString.TextValueUpdated += (_, e) => UpdateStringFromTextArgs("TrackName", e, DefaultInfo.m_trackNameValues, ref CurrentInfo.m_trackNameValues, ref UpdateInfo.m_trackNameValues);
            trackNameString.DbFlagUpdated += (_, e) => UpdateBoolFromLedOrBoolArgs("TrackNameDbFlag", e, DefaultInfo.m_trackNameDbLabelOn, ref CurrentInfo.m_trackNameDbLabelOn, ref UpdateInfo.m_trackNameDbLabelOn);
            priroraDevice.AddControl(trackNameString);

            var faderGainString = new CyrefenLabelControl($"{CtrlNamePrefix}.FaderGainString", assignerRegularity, regular, SmallScreenGroupId, splitOutDbUnits: true);
            faderGainString.TextValueUpdated += (_, e) => UpdateStringFromTextArgs("FaderGainString", e, DefaultInfo.m_faderGainStringValues, ref CurrentInfo.m_faderGainStringValues, ref UpdateInfo.m_faderGainStringValues);
            faderGainString.DbFlagUpdated += (_, e) => UpdateBoolFromLedOrBoolArgs("FaderGainDbFlag", e, DefaultInfo.m_faderGainDbLabelOn, ref CurrentInfo.m_faderGainDbLabelOn, ref UpdateInfo.m_faderGainDbLabelOn);
            priroraDevice.AddControl(faderGainString);

            // Plain DisplayIfValid events carry the low zone text, which SendGraphicsLowString
            // truncates to 22 characters.
            var lowString = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.LowString", assignerRegularity, regular, SmallScreenGroupId);
            lowString.DisplayIfValidChanged += (_, e) => UpdateStringFromTextArgs("LowString", e, DefaultInfo.m_lowStringValues, ref CurrentInfo.m_lowStringValues, ref UpdateInfo.m_lowStringValues);
            priroraDevice.AddControl(lowString);

            var chanSlot = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.ChanSlot", assignerRegularity, regular, SmallScreenGroupId);
            chanSlot.DisplayIfValidChanged += (_, e) => UpdateStringFromTextArgs("ChanSlotString", e, DefaultInfo.m_chanSlotStringValues, ref CurrentInfo.m_chanSlotStringValues, ref UpdateInfo.m_chanSlotStringValues, true);
            priroraDevice.AddControl(chanSlot);

            var channelType = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.ChannelTypeText", assignerRegularity, regular, SmallScreenGroupId);
            channelType.DisplayIfValidChanged += (_, e) => UpdateStringFromTextArgs("ChannelTypeText", e, DefaultInfo.m_chanTypeStringValues, ref CurrentInfo.m_chanTypeStringValues, ref UpdateInfo.m_chanTypeStringValues);
            priroraDevice.AddControl(channelType);

            var topBgColour = new DisplayIfValidEventAssignerControl($"{CtrlNamePrefix}.Strip.TopBgColour", assignerRegularity, regular, SmallScreenGroupId);
            // The top background colour is not kept in latestValues. DoDisplayUpdate only forwards
            // it when it changes.
            topBgColour.DisplayIfValidChanged += (sender, e) =>
                UpdateEnumFromEnumValueEventArgs("TopBgColour", e, DefaultInfo.m_topBgColour, ref CurrentInfo.m_topBgColour, ref UpdateInfo.m_topBgColour);
            priroraDevice.AddControl(topBgColour);
        }

        /// <summary>
        /// updateInfo holds only the changes since the last pass, and latestValues carries state
        /// between passes. In test mode only the test fields are drawn. Pending non-test fields are
        /// neither stored nor sent in that pass.
        /// </summary>
        protected override void DoDisplayUpdate(Uf1SmallDisplayUpdateInfo updateInfo, Uf1SmallDisplayLatestValues latestValues)
        {
            if (latestValues.TestModeActive)
            {
                // Value and colour are merged into latestValues before the draw check, so a change
                // to either one redraws the bar with the other's last known value.
                latestValues.TestStripEncoderValue = updateInfo.m_testStripEncoderValue ?? latestValues.TestStripEncoderValue;
                latestValues.TestStripEncoderColour = updateInfo.m_testStripEncoderColour ?? latestValues.TestStripEncoderColour;

                // Draws one-pixel lines on all four edges in the border colour. Width and Height
                // are cast to byte, so they must fit in 0 to 255. For a surface 128 wide and 160
                // high, the bottom line is at y 159 and the right line at x 127.
                if (updateInfo.m_testBorderColour != null)
                {
                    var colour = updateInfo.m_testBorderColour.Value;
                    byte bottom = (byte)m_quanoVia.Height;
                    byte right = (byte)m_quanoVia.Width;
                    m_quanoVia.DrawBox(0, 0, right, 1, colour, "testBorderTop");
                    m_quanoVia.DrawBox(0, 0, 1, bottom, colour, "testBorderLeft");
                    m_quanoVia.DrawBox(0, (byte)(bottom - 1), right, 1, colour, "testBorderBottom");
                    m_quanoVia.DrawBox((byte)(right - 1), 0, 1, bottom, colour, "testBorderRight");
                }
                // The foot switch boxes fill the row from y 1 to 19. Box A covers x 1 to 63 and
                // box B covers x 64 to 126, each 63 wide.
                if (updateInfo.m_testFootSwitchA != null)
                {
                    const int xPos = 1;
                    const int yPos = 1;
                    const int width = 63;

                    m_quanoVia.DrawBox(xPos, yPos, width, 19, updateInfo.m_testFootSwitchA.Value, "testFootSwitchA");
                }
                if (updateInfo.m_testFootSwitchB != null)
                {
                    const int xPos = 64;
                    const int yPos = 1;
                    const int width = 63;

                    m_quanoVia.DrawBox(xPos, yPos, width, 19, updateInfo.m_testFootSwitchB.Value, "testFootSwitchB");
                }
                // The encoder bar sits below the foot switch row, from y 20 to 51, starting at x 1
                // and Width - 1 wide.
                if (updateInfo.m_testStripEncoderValue != null || updateInfo.m_testStripEncoderColour != null)
                {
                    const int xPos = 1;
                    const int yPos = 20;
                    ushort width = (ushort)(m_quanoVia.Width - 1);
                    const int height = 32;

                    DrawHorizontalBar(xPos, yPos, width, height, latestValues.TestStripEncoderValue, latestValues.TestStripEncoderColour, "testStripEncoder");
                }
                if (updateInfo.m_testStripFaderValue != null || updateInfo.m_testStripFaderColour != null)
                {
                    // The fader value and colour are merged here, inside the change check, unlike
                    // the encoder values above.
                    latestValues.TestStripFaderValue = updateInfo.m_testStripFaderValue ?? latestValues.TestStripFaderValue;
                    latestValues.TestStripFaderColour = updateInfo.m_testStripFaderColour ?? latestValues.TestStripFaderColour;

                    const int yPos = 52;
                    const int barHeight = 107;
                    const int barWidth = 23;

                    // The inner cast wraps before the subtraction. For a Width of 128 this gives
                    // 126 - 23 = 103.
                    byte XPos = (byte)((byte)(m_quanoVia.Width - 2) - barWidth);

                    // A full-height box at x 1 is drawn in the fader colour. DrawVerticalBar then
                    // gets 24 as its first argument and the computed value above as its third.
                    m_quanoVia.DrawBox(1, yPos, barWidth, barHeight, latestValues.TestStripFaderColour, "faderFullHeightBox");
                    DrawVerticalBar(24, yPos, XPos, barHeight, latestValues.TestStripFaderValue, latestValues.TestStripFaderColour, "faderValue");
                }
            }
            else
            {
                // screenSaverActive comes only from this pass and is not kept in latestValues. A
                // layout resend caused by another field therefore passes false.
                var screenSaverActive = false;
                var anyLayoutModeChanged = false;
                // The layer option, screen saver, DAW disconnected and identify changes each force
                // a layout resend.
                if (updateInfo.m_layerOption != null)
                {
                    latestValues.ScreenLayerOption = updateInfo.m_layerOption.Value;
                    anyLayoutModeChanged = true;
                }
                if (updateInfo.m_screenSaverActive != null)
                {
                    screenSaverActive = updateInfo.m_screenSaverActive.Value;
                    anyLayoutModeChanged = true;
                }
                if (updateInfo.m_dawDisconnected != null)
                {
                    latestValues.DawDisconnected = updateInfo.m_dawDisconnected.Value;
                    anyLayoutModeChanged = true;
                }
                if (updateInfo.m_identifyActive != null)
                {
                    latestValues.IdentifyActive = updateInfo.m_identifyActive.Value;
                    anyLayoutModeChanged = true;
                }
                // A sub-mode change is always stored, but it forces a resend only when the current
                // layer uses it. For example, a new MCU sub-mode received while on a HUI layer is
                // kept and is sent with the next layout resend.
                if (updateInfo.m_huiLayoutSubMode != null)
                {
                    latestValues.HuiLayoutSubMode = updateInfo.m_huiLayoutSubMode.Value;
                    if (LayerOptionEx.IsHuiBased(latestValues.ScreenLayerOption))
                    {
                        anyLayoutModeChanged = true;
                    }
                }
                if (updateInfo.m_mcuLayoutSubMode != null)
                {
                    latestValues.McuLayoutSubMode = updateInfo.m_mcuLayoutSubMode.Value;
                    if (LayerOptionEx.IsMcuBased(latestValues.ScreenLayerOption))
                    {
                        anyLayoutModeChanged = true;
                    }
                }
                if (updateInfo.m_pluginLayoutSubMode != null)
                {
                    latestValues.PluginLayoutSubMode = updateInfo.m_pluginLayoutSubMode.Value;

                    if(latestValues.ScreenLayerOption== LayerOption.LinkOrPlugin)
                    {
                        anyLayoutModeChanged = true;
                    }
                }
                // Sent at most once per pass, however many layout fields changed. Every argument
                // comes from latestValues except the screen saver flag.
                if (anyLayoutModeChanged)
                {
                    SendGraphicsLayoutMode(latestValues.ScreenLayerOption, latestValues.HuiLayoutSubMode, latestValues.McuLayoutSubMode, latestValues.PluginLayoutSubMode, screenSaverActive, latestValues.DawDisconnected, latestValues.IdentifyActive);
                }
                // Top mode, pre/post, mute and string select each have their own message and are
                // sent only when changed.
                if (updateInfo.m_topMode != null)
                {
                    latestValues.TopMode = updateInfo.m_topMode.Value;
                    SendGraphicsTopMode(latestValues.TopMode);
                }
                if (updateInfo.m_prePost != null)
                {
                    latestValues.PrePost = updateInfo.m_prePost.Value;
                    SendGraphicsTopPrePost(latestValues.PrePost);
                }
                if (updateInfo.m_topMute != null)
                {
                    latestValues.TopMute = updateInfo.m_topMute.Value;
                    SendGraphicsTopMute(latestValues.TopMute);
                }
                if (updateInfo.m_topStrSel != null)
                {
                    latestValues.TopStrSel = updateInfo.m_topStrSel.Value;
                    SendGraphicsTopStrSel(latestValues.TopStrSel);
                }
                // Highlight and dim share one message, so a change to either sends both current
                // values.
                bool anyMidZoneChange = false;
                if (updateInfo.m_midZoneHighlighted != null)
                {
                    latestValues.MidZoneHighlighted = updateInfo.m_midZoneHighlighted.Value;
                    anyMidZoneChange = true;
                }
                if (updateInfo.m_dimWhenMidZoneHighlightOff != null)
                {
                    latestValues.DimWhenMidZoneHighlightOff = updateInfo.m_dimWhenMidZoneHighlightOff.Value;
                    anyMidZoneChange = true;
                }
                if (anyMidZoneChange)
                {
                    SendMidZoneHighlighted(latestValues.MidZoneHighlighted, latestValues.DimWhenMidZoneHighlightOff);
                }
                // Rec, top zone and mid zone flags each go out on their own message only when they
                // change.
                if (updateInfo.m_rec != null)
                {
                    latestValues.Rec = updateInfo.m_rec.Value;
                    SendRec(latestValues.Rec);
                }
                if (updateInfo.m_topZoneOn != null)
                {
                    latestValues.TopZoneOn = updateInfo.m_topZoneOn.Value;
                    SendTopZoneOn(latestValues.TopZoneOn);
                }
                if (updateInfo.m_midZoneOn != null)
                {
                    latestValues.MidZoneOn = updateInfo.m_midZoneOn.Value;
                    SendMidZoneOn(latestValues.MidZoneOn);
                }
                // The two dB flags are stored here, but DbLabelOn is queued on every non-test pass
                // from their OR, whether or not either flag changed.
                if (updateInfo.m_trackNameDbLabelOn != null)
                {
                    latestValues.TrackNameDbLabelOn = updateInfo.m_trackNameDbLabelOn.Value;
                }
                if (updateInfo.m_faderGainDbLabelOn != null)
                {
                    latestValues.FaderGainDbLabelOn = updateInfo.m_faderGainDbLabelOn.Value;
                }
                SendDbLabelOn(latestValues.FaderGainDbLabelOn || latestValues.TrackNameDbLabelOn);
                // The DAW automation mode and status are converted to the graphics enums before
                // they are stored and sent.
                if (updateInfo.m_dawAutoModeValues != null)
                {
                    latestValues.AutoModeValues = NcGraphicsAutoModeHelpers.ToNcGraphicsAutoMode(updateInfo.m_dawAutoModeValues.Value);
                    SendAutoModeValues(latestValues.AutoModeValues);
                }
                if (updateInfo.m_dawAutoStatusValues != null)
                {
                    latestValues.AutoStatusValues = NcGraphicsAutoStatusHelpers.ToNcGraphicsAutoStatus(updateInfo.m_dawAutoStatusValues.Value);
                    SendAutoStatusValues(latestValues.AutoStatusValues);
                }
                // Meter arrays are stored by reference and sent as they are. The send methods
                // assert two signal bytes, two peak bytes, and one comp or gate byte.
                if (updateInfo.m_signalMeterValues != null)
                {
                    latestValues.m_signalMeterValues = updateInfo.m_signalMeterValues;
                    SendMeterValues(updateInfo.m_signalMeterValues);
                }
                if (updateInfo.m_signalMeterPeakValues != null)
                {
                    latestValues.m_signalMeterPeakValues = updateInfo.m_signalMeterPeakValues;
                    SendMeterPeaks(updateInfo.m_signalMeterPeakValues);
                }
                if (updateInfo.m_compMeterValues != null)
                {
                    latestValues.CompMeterValues = updateInfo.m_compMeterValues;
                    SendCompMeterValues(updateInfo.m_compMeterValues);
                }
                if (updateInfo.m_gateMeterValues != null)
                {
                    latestValues.GateMeterValues = updateInfo.m_gateMeterValues;
                    SendGateMeterValues(updateInfo.m_gateMeterValues);
                }
                // The top background colour is forwarded without being kept in latestValues.
                if (updateInfo.m_topBgColour != null)
                {
                    SendTopBgColours(updateInfo.m_topBgColour.Value);
                }
                // The low zone mode and the bar display mode are combined into one message, so a
                // change to either sends both current values.
                bool anyLowZoneChange = false;
                if (updateInfo.m_lowZoneModes != null)
                {
                    latestValues.LowZoneModes = updateInfo.m_lowZoneModes.Value;
                    anyLowZoneChange = true;
                }
                if (updateInfo.m_barDisplayModes != null)
                {
                    latestValues.BarDisplayModes = updateInfo.m_barDisplayModes.Value;
                    anyLowZoneChange = true;
                }
                if (anyLowZoneChange)
                {
                    SendLowZoneModes(latestValues.LowZoneModes, latestValues.BarDisplayModes);
                }
                // The stored bar value is already the final 16-bit field built by
                // LowBarValueUpdated or reset by LowBarValuePrepared.
                if (updateInfo.m_lowBarValues != null)
                {
                    latestValues.LowBarValues = updateInfo.m_lowBarValues.Value;
                    UpdateLowBarValues(updateInfo.m_lowBarValues.Value);
                }
                // Each string is stored and then sent, and the send method applies the length
                // limit.
                if (updateInfo.m_topStringValues != null)
                {
                    latestValues.TopStringValues = updateInfo.m_topStringValues;
                    SendGraphicsTopString(updateInfo.m_topStringValues);
                }
                if (updateInfo.m_trackNameValues != null)
                {
                    latestValues.TrackNameValues = updateInfo.m_trackNameValues;
                    SendGraphicsTrackNameString(updateInfo.m_trackNameValues);
                }
                if (updateInfo.m_faderGainStringValues != null)
                {
                    latestValues.FaderGainStringValues = updateInfo.m_faderGainStringValues;
                    SendGraphicsFaderGainString(updateInfo.m_faderGainStringValues);
                }
                if (updateInfo.m_lowStringValues != null)
                {
                    latestValues.LowStringValues = updateInfo.m_lowStringValues;
                    SendGraphicsLowString(updateInfo.m_lowStringValues);
                }
                if (updateInfo.m_chanSlotStringValues != null)
                {
                    latestValues.ChanSlotStringValues = updateInfo.m_chanSlotStringValues;
                    SendGraphicsChanSlotString(updateInfo.m_chanSlotStringValues);
                }
                if (updateInfo.m_chanTypeStringValues != null)
                {
                    latestValues.ChanTypeStringValues = updateInfo.m_chanTypeStringValues;
                    SendChanTypeString(updateInfo.m_chanTypeStringValues);
                }
                // The low zone colour, like the top background colour, is forwarded without being
                // kept in latestValues.
                if (updateInfo.m_lowZoneColours != null)
                {
                    SendLowZoneColourMode(updateInfo.m_lowZoneColours.Value);
                }
            }
        }

        /// <summary>
        /// Picks the first match in this order: identify, screen saver, AboutBox layer, Disconnect
        /// layer, DAW disconnected, HUI-based, MCU-based, LinkOrPlugin, MidiCc. For example,
        /// identifyActive true gives Bitmap even while the DAW is disconnected. A HUI layer with
        /// dawDisconnected true gives the ShowNoDaw message.
        /// </summary>
        private void SendGraphicsLayoutMode(
            LayerOption layerOption,
            NcGraphicsHuiLayoutSubMode huiLayoutSubMode,
            NcGraphicsMcuLayoutSubMode mcuLayoutSubMode,
            NcGraphicsPluginLayoutSubMode pluginLayoutSubMode,
            bool showScreenSaver,
            bool dawDisconnected,
            bool identifyActive)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, $"SendGraphicsLayoutMode: Sending mode {layerOption}");

            NcGraphicsObjectLayoutMode mode;
            byte subMode;
            // Identify, screen saver and the message screens all win over the normal layout modes,
            // so the normal sub-mode values are ignored while any of them is active.
            if (identifyActive)
            {
                mode = NcGraphicsObjectLayoutMode.Bitmap;
                subMode = 0;
            }
            else if (showScreenSaver)
            {
                mode = NcGraphicsObjectLayoutMode.ScreenSaver;
                subMode = (byte)Uf1DisplayScreenNo.Reserved255;
            }
            else if (layerOption == LayerOption.AboutBox)
            {
                mode = NcGraphicsObjectLayoutMode.Message;
                subMode = (byte)Uf1DisplayMessageNo.ShowEngineInfo;
            }
            else if (layerOption == LayerOption.Disconnect)
            {
                mode = NcGraphicsObjectLayoutMode.Message;
                subMode = (byte)Uf1DisplayMessageNo.ShowDawDisconnected;
            }
            else if (dawDisconnected)
            {
                mode = NcGraphicsObjectLayoutMode.Message;
                subMode = (byte)Uf1DisplayMessageNo.ShowNoDaw;
            }
            else if (LayerOptionEx.IsHuiBased(layerOption))
            {
                mode = NcGraphicsObjectLayoutMode.Hui;
                subMode = (byte)huiLayoutSubMode;
            }
            else if (LayerOptionEx.IsMcuBased(layerOption))
            {
                mode = NcGraphicsObjectLayoutMode.Mcu;
                subMode = (byte)mcuLayoutSubMode;
            }
            else if (layerOption == LayerOption.LinkOrPlugin)
            {
                mode = NcGraphicsObjectLayoutMode.Plugin;
                subMode = (byte)pluginLayoutSubMode;
            }
            else if (layerOption == LayerOption.MidiCc)
            {
                mode = NcGraphicsObjectLayoutMode.MidiCc;
                subMode = 0;
            }
            else
            {
                // An unmatched layer fails the assert, then falls back to Bitmap with sub-mode 0
                // so that a message is still queued.
                PriroraAssert.Fail("No LayoutMode for " + layerOption + ", dawDisconnected: " + dawDisconnected);
                mode = NcGraphicsObjectLayoutMode.Bitmap;
                subMode = 0;
            }

            // Body: group id, LayoutMode field id, mode byte, sub-mode byte.
            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.LayoutMode);
            msg.AddByte((byte)mode);
            msg.AddByte(subMode);
            msg.End();

            // The queue label includes the mode name for tracing.
            m_priroraDevice.QueueForSend($"UF1SmallDisplay GOBJ_LAYOUT_MODE{mode}", msg);
        }

        /// <summary>
        /// Sends the top mode enum as a single byte after the TopMode field id.
        /// </summary>
        public void SendGraphicsTopMode(NcGraphicsTopMode topMode)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating Topmode to {0}", topMode);

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.TopMode);
            msg.AddByte((byte)topMode);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_TOP_MODE", msg);
        }

        /// <summary>
        /// The boolean senders in this class encode true as 255 and false as 0.
        /// </summary>
        public void SendGraphicsTopPrePost(bool prePost)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating Top pre/post to {0}", prePost);

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.TopPrePost);
            msg.AddByte(prePost ? (byte)255 : (byte)0);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_TOP_PRE_POST", msg);
        }

        public void SendGraphicsTopMute(bool topMute)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating Top mute to {0}", topMute);

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.TopMute);
            msg.AddByte(topMute ? (byte)255 : (byte)0);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_TOP_MUTE", msg);
        }

        public void SendGraphicsTopStrSel(bool topStrSel)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating Top string sel bitmask to {0}", topStrSel);

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.TopStrSel);
            msg.AddByte(topStrSel ? (byte)255 : (byte)0);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_TOP_STR_SEL", msg);
        }

        /// <summary>
        /// Carries two flags. The highlight byte uses 255 and 0, and the dim byte uses 1 and 0.
        /// </summary>
        public void SendMidZoneHighlighted(bool midZoneHighlighted, bool dimWhenMidZoneHighlightOff)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating Mid zone active state to {0}", midZoneHighlighted);

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.MidZoneHighlighted);
            msg.AddByte(midZoneHighlighted ? (byte)255 : (byte)0);
            msg.AddByte(dimWhenMidZoneHighlightOff ? (byte)1 : (byte)0);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_MID_ZONE_ACTIVE", msg);
        }

        public void SendRec(bool recStatus)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating Rec to {0}", recStatus);

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.Rec);
            msg.AddByte(recStatus ? (byte)255 : (byte)0);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_REC", msg);
        }

        public void SendTopZoneOn(bool topZoneOn)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating TopZoneOn to {0}", topZoneOn);

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.TopZoneOn);
            msg.AddByte(topZoneOn ? (byte)255 : (byte)0);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_TOP_ZONE_ON", msg);
        }

        public void SendMidZoneOn(bool midZoneOn)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating MidZoneOn to {0}", midZoneOn);

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.MidZoneOn);
            msg.AddByte(midZoneOn ? (byte)255 : (byte)0);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_MID_ZONE_ON", msg);
        }

        /// <summary>
        /// DoDisplayUpdate passes the OR of the track name and fader gain dB flags.
        /// </summary>
        public void SendDbLabelOn(bool dbLabelOn)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating dBLabelOn to {0}", dbLabelOn);

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.DbLabelOn);
            msg.AddByte(dbLabelOn ? (byte)255 : (byte)0);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_DB_LABEL_ON", msg);
        }

        /// <summary>
        /// Writes the already-converted graphics enum as one byte. DoDisplayUpdate converts it with
        /// NcGraphicsAutoModeHelpers first.
        /// </summary>
        public void SendAutoModeValues(NcGraphicsAutoMode autoModeValue)
        {
            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);

            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.Uf1AutoMode);
            msg.AddByte((byte)autoModeValue);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_AUTO_MODE", msg);

        }

        /// <summary>
        /// Same one-byte layout as SendAutoModeValues, for the converted status enum.
        /// </summary>
        public void SendAutoStatusValues(NcGraphicsAutoStatus autoStatusValue)
        {
            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);

            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.Uf1AutoStatus);
            msg.AddByte((byte)autoStatusValue);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_AUTO_STATUS", msg);

        }

        /// <summary>
        /// Expects exactly two bytes, leg 0 then leg 1, as the meter callbacks index them. Each
        /// byte is appended in array order after the MeterData field id.
        /// </summary>
        private void SendMeterValues(byte[] meterValues)
        {
            PriroraAssert.Assert(meterValues.Length == 2, "Invalid number of meter values");
            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);

            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.MeterData);

            foreach (var meterValue in meterValues)
            {
                msg.AddByte(meterValue);
            }

            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_METER_DATA", msg);

        }

        /// <summary>
        /// Same two-byte layout as SendMeterValues, under the MeterPeak field id.
        /// </summary>
        public void SendMeterPeaks(byte[] meterPeaks)
        {
            PriroraAssert.Assert(meterPeaks.Length == 2, "Invalid number of meter peak values");
            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);

            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.MeterPeak);

            foreach (var meterPeakValue in meterPeaks)
            {
                msg.AddByte(meterPeakValue);
            }

            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_METER_PEAK", msg);
        }

        /// <summary>
        /// One byte for the single compressor meter, at index 0 because its driver uses strip 0.
        /// Channel-strip and bus compressor data both arrive here.
        /// </summary>
        private void SendCompMeterValues(byte[] meterValues)
        {
            PriroraAssert.Assert(meterValues.Length == 1, "Invalid number of comp meter values");
            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);

            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.CompMeterData);

            foreach (var meterValue in meterValues)
            {
                msg.AddByte(meterValue);
            }

            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_COMP_METER_DATA", msg);
        }

        /// <summary>
        /// One byte for the single gate meter, indexed the same way as the compressor meter.
        /// </summary>
        private void SendGateMeterValues(byte[] meterValues)
        {
            PriroraAssert.Assert(meterValues.Length == 1, "Invalid number of gate meter values");
            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);

            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.GateMeterData);

            foreach (var meterValue in meterValues)
            {
                msg.AddByte(meterValue);
            }

            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_GATE_METER_DATA", msg);
        }

        /// <summary>
        /// The helper merges the low zone mode and bar display mode into one value, which goes out
        /// as a single byte.
        /// </summary>
        public void SendLowZoneModes(NucleusXGraphicsLowZoneMode lowZoneModes, BarValueDisplayMode barDisplayModes)
        {
            var lowZoneMode = NcUf8GraphicsLowZoneModeHelpers.ToNcUf8GraphicsLowZoneMode(lowZoneModes, barDisplayModes);

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.LowZoneMode);
            msg.AddByte((byte)lowZoneMode);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_LOW_ZONE_MODE", msg);
        }

        /// <summary>
        /// Sends the whole 16-bit field with AddUShort after the LowZoneBarValue field id.
        /// </summary>
        public void UpdateLowBarValues(ushort lowBarValue)
        {
            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.LowZoneBarValue);
            msg.AddUShort(lowBarValue);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_LOWBAR_DATA", msg);
        }

        /// <summary>
        /// Null text fails the assert. Text longer than 16 characters is passed to
        /// StringHelperFunctions.Truncate and logged. Each char is cast to byte, which keeps only
        /// its low 8 bits, so characters above U+00FF lose their high byte.
        /// </summary>
        public void SendGraphicsTopString(string text)
        {
            PriroraAssert.Assert(text != null, "SendGraphicsTopString text was null");
            if (text.Length > TopStringMaxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, "SendGraphicsTopString: '" + text + "' contained too many characters");
                text = StringHelperFunctions.Truncate(text, TopStringMaxLength);
            }

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.TopString);
            msg.AddByte(0); // Cursor char idx is unused on UF1 and Nano
            foreach (var ch in text)
            {
                msg.AddByte((byte)ch);
            }
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_TOP_STRING", msg);
        }

        /// <summary>
        /// Same layout as SendGraphicsTopString, with a limit of 8 characters and the
        /// TrackNameString field id.
        /// </summary>
        public void SendGraphicsTrackNameString(string trackName)
        {
            PriroraAssert.Assert(trackName != null, "SendGraphicsTrackNameString String was null");
            const int MaxLength = TrackNameMaxLength;
            if (trackName.Length > MaxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, "SendGraphicsTrackString: '" + trackName + "' contained too many characters");
                trackName = StringHelperFunctions.Truncate(trackName, MaxLength);
            }

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.TrackNameString);
            msg.AddByte(0); // Cursor char idx is unused on UF1 and Nano
            foreach (var ch in trackName)
            {
                msg.AddByte((byte)ch);
            }
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_TRK_NAME", msg);
        }

        private void SendTopBgColours(LedColourType topBgColour)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "SendTopBgColours: Updating top background colours");

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);

            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.TopBgColour);
            msg.AddByte((byte)topBgColour);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_TOP_BG_COLOUR", msg);
        }

        /// <summary>
        /// Same layout, with a limit of 10 characters and the FaderDbString field id.
        /// </summary>
        public void SendGraphicsFaderGainString(string faderGainText)
        {
            PriroraAssert.Assert(faderGainText != null, "SendGraphicsFaderGainString String was null");
            const int MaxLength = FaderGainStringMaxLength;
            if (faderGainText.Length > MaxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, "SendGraphicsFaderGainString: '" + faderGainText + "' contained too many characters");
                faderGainText = StringHelperFunctions.Truncate(faderGainText, MaxLength);
            }

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.FaderDbString);
            msg.AddByte(0); // Cursor char idx is unused on UF1 and Nano
            foreach (var ch in faderGainText)
            {
                msg.AddByte((byte)ch);
            }
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_FADER_DB", msg);
        }

        /// <summary>
        /// Same layout, with a limit of 22 characters and the LowString field id.
        /// </summary>
        public void SendGraphicsLowString(string lowZoneText)
        {
            PriroraAssert.Assert(lowZoneText != null, "SendGraphicsLowString text was null");
            if (lowZoneText.Length > MidiCcLowStringMaxLength)
            {

                s_trace.TraceEvent(TraceEventType.Warning, "SendGraphicsLowString: '" + lowZoneText + "' contained too many characters");
                lowZoneText = StringHelperFunctions.Truncate(lowZoneText, MidiCcLowStringMaxLength);
            }

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.LowString);
            msg.AddByte(0); // Cursor char idx is unused on UF1 and Nano
            foreach (var ch in lowZoneText)
            {
                msg.AddByte((byte)ch);
            }
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_LOW_STR", msg);
        }

        /// <summary>
        /// Same layout, with a limit of 3 characters and the ChanSlotString field id.
        /// </summary>
        public void SendGraphicsChanSlotString(string chanSlotString)
        {
            PriroraAssert.Assert(chanSlotString != null, "SendGraphicsChanSlotString String was null");
            const int MaxLength = ChanSlotStringMaxLength;
            if (chanSlotString.Length > MaxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, "SendGraphicsChanSlotString: '" + chanSlotString + "' contained too many characters");
                chanSlotString = StringHelperFunctions.Truncate(chanSlotString, MaxLength);
            }

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.ChanSlotString);
            msg.AddByte(0); // Cursor char idx is unused on UF1 and Nano
            foreach (var ch in chanSlotString)
            {
                msg.AddByte((byte)ch);
            }
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_CHAN_SLOT_STR", msg);
        }

        /// <summary>
        /// Same layout, with a limit of 4 characters and the ChannelTypeString field id.
        /// </summary>
        public void SendChanTypeString(string chanTypeString)
        {
            PriroraAssert.Assert(chanTypeString != null, "SendGraphicsChanSlotString String was null");
            const int MaxLength = ChannelTypeStringMaxLength;
            if (chanTypeString.Length > MaxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, "SendGraphicsChanSlotString: '" + chanTypeString + "' contained too many characters");
                chanTypeString = StringHelperFunctions.Truncate(chanTypeString, MaxLength);
            }

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.ChannelTypeString);
            msg.AddByte(0); // Cursor char idx is unused on UF1 and Nano
            foreach (var ch in chanTypeString)
            {
                msg.AddByte((byte)ch);
            }
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_CHAN_TYPE_STR", msg);
        }

        /// <summary>
        /// Sends the colour index as one byte after the Uf1LowZoneColourIndex field id.
        /// </summary>
        private void SendLowZoneColourMode(NcUf1SmallLcdLowZoneColour lowZoneColourMode)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Updating low zone colour mode {0}", lowZoneColourMode);

            var msg = TxMessage.Allocate((byte)SerialMessageId.NcGraphicsSet);
            msg.AddByte(SmallScreenGroupId);
            msg.AddByte((byte)SerialGroup1Fields.Uf1LowZoneColourIndex);
            msg.AddByte((byte)lowZoneColourMode);
            msg.End();

            m_priroraDevice.QueueForSend("UF1SmallDisplay GOBJ_LOWZONE_COLOUR_IDX ", msg);
        }

        /// <summary>
        /// Called by both HUI/MCU drivers. The lock is held only to read the layer and is released
        /// before MeterUpdated. A null layer, before any layer option arrives, drops the data just
        /// like a layer that is not DAW-based. The meter index is stripIndex * 2 + leg, so strip 0
        /// leg 1 gives 1.
        /// </summary>
        private void HuiMcuMeterValueUpdated(int stripIndex, int leg, byte signalSegmentValue, byte peakSegmentValue)
        {
            lock (CurrentAndUpdateInfoLock)
            {
                // Only update the meter segments while a DAW based layer is active
                if (CurrentInfo.m_layerOption == null || !CurrentInfo.m_layerOption.Value.IsDawBased())
                {
                    return;
                }
            }
            PriroraAssert.Assert(stripIndex < 8, "Invalid strip index when setting HUI/MCU meter values");
            PriroraAssert.Assert(leg < 2, "Invalid leg when setting HUI/MCU meter values");

            int meterIndex = (stripIndex * 2) + leg;
            // The ref-returning lambdas tell MeterUpdated which array fields receive the segment
            // value and the peak value.
            MeterUpdated(signalSegmentValue, peakSegmentValue, meterIndex, info => ref info.m_signalMeterValues, info => ref info.m_signalMeterPeakValues);
        }

        /// <summary>
        /// Accepts data only in the LinkOrPlugin layer with the ChannelStrip sub-mode. A null layer
        /// or sub-mode compares unequal and drops the data. It writes the same signal arrays as the
        /// HUI/MCU meter.
        /// </summary>
        private void SignalMeterUpdated(int stripIndex, int leg, byte signalSegmentValue, byte peakSegmentValue)
        {
            lock (CurrentAndUpdateInfoLock)
            {
                // Only process single strip meter data for Channel Strip
                if (CurrentInfo.m_layerOption != LayerOption.LinkOrPlugin ||
                    CurrentInfo.m_pluginLayoutSubMode != NcGraphicsPluginLayoutSubMode.ChannelStrip)
                {
                    return;
                }
            }

            PriroraAssert.Assert(stripIndex < 8, "Invalid strip index when setting meter values");
            PriroraAssert.Assert(leg < 2, "Invalid leg when setting meter values");

            int meterIndex = (stripIndex * 2) + leg;
            MeterUpdated(signalSegmentValue, peakSegmentValue, meterIndex, info => ref info.m_signalMeterValues, info => ref info.m_signalMeterPeakValues);
        }

        /// <summary>
        /// Gated like SignalMeterUpdated. Leg must be 0, and the meter index is stripIndex alone,
        /// one byte per strip. There is no peak array, so peakSegmentValue has no target.
        /// </summary>
        private void ChanStripCompMeterUpdated(int stripIndex, int leg, byte signalSegmentValue, byte peakSegmentValue)
        {
            lock (CurrentAndUpdateInfoLock)
            {
                if (CurrentInfo.m_layerOption != LayerOption.LinkOrPlugin ||
                    CurrentInfo.m_pluginLayoutSubMode != NcGraphicsPluginLayoutSubMode.ChannelStrip)
                {
                    return;
                }
            }

            PriroraAssert.Assert(stripIndex < 8, "Invalid strip index when setting Comp meter values");
            PriroraAssert.Assert(leg == 0, "Invalid leg when setting Comp meter values");

            int meterIndex = stripIndex;
            MeterUpdated(signalSegmentValue, peakSegmentValue, meterIndex, info => ref info.m_compMeterValues);
        }

        /// <summary>
        /// Same gate and indexing as the compressor meter, writing m_gateMeterValues instead.
        /// </summary>
        private void ChanStripGateMeterUpdated(int stripIndex, int leg, byte signalSegmentValue, byte peakSegmentValue)
        {
            lock (CurrentAndUpdateInfoLock)
            {
                if (CurrentInfo.m_layerOption != LayerOption.LinkOrPlugin ||
                    CurrentInfo.m_pluginLayoutSubMode != NcGraphicsPluginLayoutSubMode.ChannelStrip)
                {
                    return;
                }
            }

            PriroraAssert.Assert(stripIndex < 8, "Invalid strip index when setting Gate meter values");
            PriroraAssert.Assert(leg == 0, "Invalid leg when setting Gate meter values");

            int meterIndex = stripIndex;
            MeterUpdated(signalSegmentValue, peakSegmentValue, meterIndex, info => ref info.m_gateMeterValues);
        }

        /// <summary>
        /// Gated on the BusComp sub-mode. It writes m_compMeterValues, the same array as the
        /// channel-strip compressor, so the current plugin sub-mode decides which meter feeds it.
        /// The bytes come from the percentage driver rather than from segment levels.
        /// </summary>
        private void BusCompMeterUpdated(int stripIndex, int leg, byte signalPercentageValue, byte peakPercentageValue)
        {
            lock (CurrentAndUpdateInfoLock)
            {
                if (CurrentInfo.m_layerOption != LayerOption.LinkOrPlugin ||
                    CurrentInfo.m_pluginLayoutSubMode != NcGraphicsPluginLayoutSubMode.BusComp)
                {
                    return;
                }
            }

            PriroraAssert.Assert(stripIndex < 8, "Invalid strip index when setting BusComp meter values");
            PriroraAssert.Assert(leg == 0, "Invalid leg when setting BusComp meter values");

            int meterIndex = stripIndex;
            MeterUpdated(signalPercentageValue, peakPercentageValue, meterIndex, info => ref info.m_compMeterValues);
        }

        /// <summary>
        /// Stores the law and prepare args under m_barValuesLock and releases that lock before
        /// taking CurrentAndUpdateInfoLock. A change of display mode also resets the bar to
        /// DefaultInfo.m_lowBarValues and queues both values, so a bar value built under the old
        /// mode is not left in place.
        /// </summary>
        private void LowBarValuePrepared(PrepareEventArgs e)
        {
            var barDisplayModes = BarValueDisplayModeHelpers.GetBarValueDisplayMode(e);

            lock(m_barValuesLock)
            {
                // Only real prepare args get a law. For any other prepare, real values later fall
                // back to the default bar value.
                m_barValueLaws = e is RealPrepareEventArgs ? LawBuilder.MakeMeALaw(e, 1.0, 0.0, 0.25) : null;
                m_barValuePrepareData = e;
            }

            lock (CurrentAndUpdateInfoLock)
            {
                if (barDisplayModes != CurrentInfo.m_barDisplayModes)
                {
                    CurrentInfo.m_barDisplayModes = barDisplayModes;
                    UpdateInfo.m_barDisplayModes = CurrentInfo.m_barDisplayModes;

                    CurrentInfo.m_lowBarValues = DefaultInfo.m_lowBarValues;
                    UpdateInfo.m_lowBarValues = CurrentInfo.m_lowBarValues;
                }
            }

            // Called even when the display mode did not change.
            Update();
        }

        /// <summary>
        /// Builds the 16-bit low bar field from one of two arg types. LED ring args map LED states
        /// to bits, and real args go through the prepared law. Any other args are logged and
        /// ignored without calling Update.
        /// </summary>
        private void LowBarValueUpdated(ValueEventArgs e)
        {
            ushort barValue;
            if (e is DawLedRingValueEventArgs ringValueArgs)
            {
                var individualLedStates = ringValueArgs.GetIndividualLedStates();
                var centreLedState = ringValueArgs.CentreLedState;

                // The value of the lower bar is represented by a 16 bit bitfield
                barValue = 0;
                // More than 15 individual LEDs leave barValue at 0, since only bits 0 to 14 hold
                // individual states. For example, states [on, off, on] with the centre LED on set
                // bits 0, 2 and 15, giving 0x8005 (32773).
                if (individualLedStates.Count <= 15)
                {
                    // Bits 0-14 are used for the individual LEDs
                    for (int index = 0; index < individualLedStates.Count; ++index)
                    {
                        if (individualLedStates[index])
                        {
                            barValue |= (ushort)(1 << index);
                        }
                    }

                    // Bit 15 is the single centre LED
                    if (centreLedState)
                    {
                        barValue |= (1 << 15);
                    }
                }
            }
            else if (e is RealValueEventArgs realValueArgs)
            {
                // The law and prepare data are copied under m_barValuesLock so that a concurrent
                // prepare cannot change them partway through this calculation.
                ILaw barValueLaw = null;
                RealPrepareEventArgs barValuePrepareData = null;
                lock (m_barValuesLock)
                {
                    barValueLaw = m_barValueLaws;
                    barValuePrepareData = m_barValuePrepareData as RealPrepareEventArgs;
                }

                BarValueDisplayMode barDisplayMode;
                lock (CurrentAndUpdateInfoLock)
                {
                    // If m_barDisplayModes is still empty, .Value throws
                    // InvalidOperationException. In this class it is filled by
                    // LowBarValuePrepared, so a prepare must come before real values.
                    PriroraAssert.Assert(CurrentInfo.m_barDisplayModes.HasValue);
                    barDisplayMode = CurrentInfo.m_barDisplayModes.Value;
                }

                // A null law, from a non-real prepare or from no prepare yet, gives null here, and
                // the default bar value is used. Otherwise the control position and the null-point
                // test go to GetUf8GraphicsBarValue, which forms the field for the current display
                // mode.
                var barValueForDisplay = barValueLaw?.FunctionToControl(realValueArgs.RealValue);
                if(barValueForDisplay != null)
                {
                    var realValueIsNullPoint = barValuePrepareData != null && DisplayNullValue.RealValueIsAtNullPoint(barValuePrepareData, realValueArgs);
                    barValue = NcUf8GraphicsLowZoneModeHelpers.GetUf8GraphicsBarValue(barDisplayMode, barValueForDisplay.Value, realValueIsNullPoint);
                }
                else
                {
                    barValue = DefaultInfo.m_lowBarValues.Value;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, $"{nameof(LowBarValueUpdated)}: Received unexpected args {e}. Expected {nameof(DawLedRingValueEventArgs)} or {nameof(RealValueEventArgs)} args");
                return;
            }

            // The value is queued only when it differs from the current one, but Update runs every
            // time a value is accepted.
            lock (CurrentAndUpdateInfoLock)
            {
                if (barValue != CurrentInfo.m_lowBarValues)
                {
                    CurrentInfo.m_lowBarValues = barValue;
                    UpdateInfo.m_lowBarValues = CurrentInfo.m_lowBarValues;
                }
            }

            Update();
        }
    }
}
