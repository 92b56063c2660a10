namespace PRIRORA.EvratixDisplay.DisplayControls
{
    using NetworkTypes;
    using UtilsLib;

    /// <summary>
    /// Class to hold the UF1 small display update information
    /// </summary>
    public class Uf1SmallDisplayUpdateInfo : UpdateInfoForQuanoVia
    {
        /// <summary>
        /// Test foot switch A
        /// </summary>
        public LedColourType? m_testFootSwitchA;

        /// <summary>
        /// Test foot switch B
        /// </summary>
        public LedColourType? m_testFootSwitchB;

        /// <summary>
        /// Test strip encoder value
        /// </summary>
        public double? m_testStripEncoderValue;

        /// <summary>
        /// Test strip encoder colour
        /// </summary>
        public LedColourType? m_testStripEncoderColour;

        /// <summary>
        /// Test strip fader value
        /// </summary>
        public double? m_testStripFaderValue;

        /// <summary>
        /// Test strip fader colour
        /// </summary>
        public LedColourType? m_testStripFaderColour;

        /// <summary>
        /// Display layer option
        /// </summary>
        public LayerOption? m_layerOption = LayerOption.None;

        /// <summary>
        /// Graphics top mode
        /// </summary>
        public NcGraphicsTopMode? m_topMode;

        /// <summary>
        /// HUI layout sub-mode
        /// </summary>
        public NcGraphicsHuiLayoutSubMode? m_huiLayoutSubMode;

        /// <summary>
        /// MCU layout sub-mode
        /// </summary>
        public NcGraphicsMcuLayoutSubMode? m_mcuLayoutSubMode;

        /// <summary>
        /// Plugin layout sub-mode
        /// </summary>
        public NcGraphicsPluginLayoutSubMode? m_pluginLayoutSubMode;

        /// <summary>
        /// Daw disconnected flag
        /// </summary>
        public bool? m_dawDisconnected;

        /// <summary>
        /// Identify flag active flag
        /// </summary>
        public bool? m_identifyActive;

        /// <summary>
        /// Dim when mid zone highlight off
        /// </summary>
        public bool? m_dimWhenMidZoneHighlightOff;

        /// <summary>
        /// Pre / post flag
        /// </summary>
        public bool? m_prePost;

        /// <summary>
        /// Top mute
        /// </summary>
        public bool? m_topMute;

        /// <summary>
        /// Top string selected
        /// </summary>
        public bool? m_topStrSel;

        /// <summary>
        /// Mid zone highlighted
        /// </summary>
        public bool? m_midZoneHighlighted;

        /// <summary>
        /// Record
        /// </summary>
        public bool? m_rec;

        /// <summary>
        /// Top zone on
        /// </summary>
        public bool? m_topZoneOn;

        /// <summary>
        /// Mid zone on
        /// </summary>
        public bool? m_midZoneOn;

        /// <summary>
        /// Track name db label on
        /// </summary>
        public bool? m_trackNameDbLabelOn;

        /// <summary>
        /// Fader gain db label on
        /// </summary>
        public bool? m_faderGainDbLabelOn;

        /// <summary>
        /// Signal meter values
        /// </summary>
        public byte[] m_signalMeterValues;

        /// <summary>
        /// Signal meter peak values
        /// </summary>
        public byte[] m_signalMeterPeakValues;

        /// <summary>
        /// Comp meter values
        /// </summary>
        public byte[] m_compMeterValues;

        /// <summary>
        /// Gate meter values
        /// </summary>
        public byte[] m_gateMeterValues;

        /// <summary>
        /// Daw auto mode values
        /// </summary>
        public DawAutoMode? m_dawAutoModeValues;

        /// <summary>
        /// Daw auto status values
        /// </summary>
        public DawAutoStatus? m_dawAutoStatusValues;

        /// <summary>
        /// Low zone modes
        /// </summary>
        public NucleusXGraphicsLowZoneMode? m_lowZoneModes;

        /// <summary>
        /// Bar display modes
        /// </summary>
        public BarValueDisplayMode? m_barDisplayModes;

        /// <summary>
        /// Low bar values
        /// </summary>
        public ushort? m_lowBarValues;

        /// <summary>
        /// Top string values
        /// </summary>
        public string m_topStringValues;

        /// <summary>
        /// Track name values
        /// </summary>
        public string m_trackNameValues;

        /// <summary>
        /// Fader gain string values
        /// </summary>
        public string m_faderGainStringValues;

        /// <summary>
        /// Low string values
        /// </summary>
        public string m_lowStringValues;

        /// <summary>
        /// Channel slot string values
        /// </summary>
        public string m_chanSlotStringValues;

        /// <summary>
        /// Low zone colours
        /// </summary>
        public NcUf1SmallLcdLowZoneColour? m_lowZoneColours;

        /// <summary>
        /// Channel type string values
        /// </summary>
        public string m_chanTypeStringValues;

        /// <summary>
        /// Top Bg Colour
        /// </summary>
        public LedColourType? m_topBgColour;

        /// <summary>
        /// Initializes the object
        /// </summary>
        public override void Init()
        {
            // The base fields are set first; no field below depends on them, so the order only
            // matters if a base override starts reading derived state.
            base.Init();

            m_testFootSwitchA = LedColourType.Off;
            m_testFootSwitchB = LedColourType.Off;
            m_testStripEncoderValue = 0;
            m_testStripEncoderColour = LedColourType.Off;
            m_testStripFaderValue = 0;
            m_testStripFaderColour = LedColourType.Off;
            // This overrides the field initializer's LayerOption.None, so an initialised object
            // shows all layers while a freshly constructed one shows none.
            m_layerOption = LayerOption.All;
            m_topMode = NcGraphicsTopMode.Off;
            m_huiLayoutSubMode = NcGraphicsHuiLayoutSubMode.Idle;
            m_mcuLayoutSubMode = NcGraphicsMcuLayoutSubMode.Idle;
            m_pluginLayoutSubMode = NcGraphicsPluginLayoutSubMode.Idle;
            m_dawDisconnected = false;
            m_identifyActive = false;
            m_dimWhenMidZoneHighlightOff = false;
            m_prePost = false;
            m_topMute = false;
            m_topStrSel = false;
            m_midZoneHighlighted = false;
            m_rec = false;
            m_topZoneOn = false;
            m_midZoneOn = false;
            m_trackNameDbLabelOn = false;
            m_faderGainDbLabelOn = false;
            // Signal and peak meters hold two entries each, while comp and gate meters hold one,
            // matching the defaults in Uf1SmallDisplayLatestValues.
            m_signalMeterValues = new byte[2];
            m_signalMeterPeakValues = new byte[2];
            m_compMeterValues = new byte[1];
            m_gateMeterValues = new byte[1];
            m_dawAutoModeValues = DawAutoMode.Off;
            m_dawAutoStatusValues = DawAutoStatus.Off;
            m_lowZoneModes = NucleusXGraphicsLowZoneMode.Off;
            // The bar display starts in Pinpoint mode, not in an off state like most other modes
            // here.
            m_barDisplayModes = BarValueDisplayMode.Pinpoint;
            m_lowBarValues = 0;
            m_topStringValues = string.Empty;
            m_trackNameValues = string.Empty;
            m_faderGainStringValues = string.Empty;
            m_lowStringValues = string.Empty;
            m_chanSlotStringValues = string.Empty;
            m_chanTypeStringValues = string.Empty;
            // The low zone colour starts as SetBySubMode, so the colour follows whichever sub-mode
            // is active until DefaultColour is sent.
            m_lowZoneColours = NcUf1SmallLcdLowZoneColour.SetBySubMode;
            m_topBgColour = LedColourType.Off;
        }

        /// <summary>
        /// Resets all the values to null
        /// </summary>
        public override void ResetToNulls()
        {
            // After this, every field, including the base ones, is null, unlike Init, which gives
            // every field a concrete value.
            base.ResetToNulls();

            m_testFootSwitchA = null;
            m_testFootSwitchB = null;
            m_testStripEncoderValue = null;
            m_testStripEncoderColour = null;
            m_testStripFaderValue = null;
            m_testStripFaderColour = null;
            m_layerOption = null;
            m_topMode = null;
            m_huiLayoutSubMode = null;
            m_mcuLayoutSubMode = null;
            m_pluginLayoutSubMode = null;
            m_dawDisconnected = null;
            m_identifyActive = null;
            m_dimWhenMidZoneHighlightOff = null;
            m_prePost = null;
            m_topMute = null;
            m_topStrSel = null;
            m_midZoneHighlighted = null;
            m_rec = null;
            m_topZoneOn = null;
            m_midZoneOn = null;
            m_trackNameDbLabelOn = null;
            m_faderGainDbLabelOn = null;
            m_signalMeterValues = null;
            m_signalMeterPeakValues = null;
            m_compMeterValues = null;
            m_gateMeterValues = null;
            m_dawAutoModeValues = null;
            m_dawAutoStatusValues = null;
            m_lowZoneModes = null;
            m_barDisplayModes = null;
            m_lowBarValues = null;
            m_topStringValues = null;
            m_trackNameValues = null;
            m_faderGainStringValues = null;
            m_lowStringValues = null;
            m_chanSlotStringValues = null;
            m_chanTypeStringValues = null;
            m_lowZoneColours = null;
            m_topBgColour = null;
        }

        /// <summary>
        /// Deep copies the specified info to this object
        /// </summary>
        /// <param name="info">The info to copy</param>
        public override void DeepCopy(UpdateInfoForQuanoVia info)
        {
            // The common fields are copied before the type check. A mismatched info type still
            // overwrites them while the fields below keep their old values. A null info throws
            // NullReferenceException inside the base copy before the check is reached.
            base.DeepCopy(info);

            // Any UpdateInfoForQuanoVia that is not a Uf1SmallDisplayUpdateInfo only asserts and
            // returns, leaving this object partly copied.
            if (!(info is Uf1SmallDisplayUpdateInfo updateInfo))
            {
                PriroraAssert.Fail("Uf1 tile small display unable to deep copy invalid UpdateInfo");
                return;
            }

            // Nullable values are copied as they stand, so a null in the source stays null here
            // rather than falling back to an Init default.
            m_testFootSwitchA = updateInfo.m_testFootSwitchA;
            m_testFootSwitchB = updateInfo.m_testFootSwitchB;
            m_testStripEncoderValue = updateInfo.m_testStripEncoderValue;
            m_testStripEncoderColour = updateInfo.m_testStripEncoderColour;
            m_testStripFaderValue = updateInfo.m_testStripFaderValue;
            m_testStripFaderColour = updateInfo.m_testStripFaderColour;
            m_layerOption = updateInfo.m_layerOption;
            m_topMode = updateInfo.m_topMode;
            m_huiLayoutSubMode = updateInfo.m_huiLayoutSubMode;
            m_mcuLayoutSubMode = updateInfo.m_mcuLayoutSubMode;
            m_pluginLayoutSubMode = updateInfo.m_pluginLayoutSubMode;
            m_dawDisconnected = updateInfo.m_dawDisconnected;
            m_identifyActive = updateInfo.m_identifyActive;
            m_dimWhenMidZoneHighlightOff = updateInfo.m_dimWhenMidZoneHighlightOff;
            m_prePost = updateInfo.m_prePost;
            m_topMute = updateInfo.m_topMute;
            m_topStrSel = updateInfo.m_topStrSel;
            m_midZoneHighlighted = updateInfo.m_midZoneHighlighted;
            m_rec = updateInfo.m_rec;
            m_topZoneOn = updateInfo.m_topZoneOn;
            m_midZoneOn = updateInfo.m_midZoneOn;
            m_trackNameDbLabelOn = updateInfo.m_trackNameDbLabelOn;
            m_faderGainDbLabelOn = updateInfo.m_faderGainDbLabelOn;
            // The meter arrays go through DeepCopyArray. A null source makes the
            // destination null, and otherwise an existing destination array is reused and
            // overwritten element by element.
            DeepCopyArray(updateInfo.m_signalMeterValues, ref m_signalMeterValues);
            DeepCopyArray(updateInfo.m_signalMeterPeakValues, ref m_signalMeterPeakValues);
            DeepCopyArray(updateInfo.m_compMeterValues, ref m_compMeterValues);
            DeepCopyArray(updateInfo.m_gateMeterValues, ref m_gateMeterValues);
            m_dawAutoModeValues = updateInfo.m_dawAutoModeValues;
            m_dawAutoStatusValues = updateInfo.m_dawAutoStatusValues;
            m_lowZoneModes = updateInfo.m_lowZoneModes;
            m_barDisplayModes = updateInfo.m_barDisplayModes;
            m_lowBarValues = updateInfo.m_lowBarValues;
            // Strings are immutable, so sharing the source's string instances cannot let later
            // edits leak between the two objects.
            m_topStringValues = updateInfo.m_topStringValues;
            m_trackNameValues = updateInfo.m_trackNameValues;
            m_faderGainStringValues = updateInfo.m_faderGainStringValues;
            m_lowStringValues = updateInfo.m_lowStringValues;
            m_chanSlotStringValues = updateInfo.m_chanSlotStringValues;
            m_chanTypeStringValues = updateInfo.m_chanTypeStringValues;
            m_lowZoneColours = updateInfo.m_lowZoneColours;
            m_topBgColour = updateInfo.m_topBgColour;
        }
    }
}
