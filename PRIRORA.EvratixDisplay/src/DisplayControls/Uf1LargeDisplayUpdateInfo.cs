using PRIRORA.NetworkTypes;
using static PRIRORA.NetworkTypes.NcConstants;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.Enums.NucleusXGraphics;
using PRIRORA.UtilsLib;
using ControlRoomCore = PRIRORA.ControlRoomCore;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    /// <summary>
    /// Scale limits for the EQ graph. Every member is nullable so that a partial update can leave
    /// the scale unset.
    /// </summary>
    public struct EQGraphScaleData
    {
        public float? MinDbVal { get; set; }
        public float? MaxDbVal { get; set; }
        public float? MinXPos { get; set; }
        public float? MaxXPos { get; set; }
        /// <summary>
        /// Being a struct, this type is copied whole on assignment, so a caller holding a copy
        /// never sees later changes to the original.
        /// </summary>
        public bool? IsUpdated { get; set; }
    }

    /// <summary>
    /// UpdatedInfo class containing contents of Uf1 tile state.
    /// </summary>
    public class Uf1LargeDisplayUpdateInfo : UpdateInfoForQuanoVia
    {
        // Encoder initial values
        public double? m_testChannelEncoderValue;
        public LedColourType? m_testChannelEncoderColour;
        public double? m_testJogWheelEncoderValue;
        public LedColourType? m_testJogWheelEncoderColour;
        public double? m_testScreenEncoder1Value;
        public double? m_testScreenEncoder2Value;
        public double? m_testScreenEncoder3Value;
        public double? m_testScreenEncoder4Value;
        public LedColourType? m_testScreenEncoder1Colour;
        public LedColourType? m_testScreenEncoder2Colour;
        public LedColourType? m_testScreenEncoder3Colour;
        public LedColourType? m_testScreenEncoder4Colour;

        // Mode state that user can update.
        public LayerOption? m_layerOption = default(LayerOption);
        public NcGraphicsTopMode? m_topMode;
        public NcGraphicsHuiLayoutSubMode? m_huiLayoutSubMode;
        public NcGraphicsMcuLayoutSubMode? m_mcuLayoutSubMode;
        public NcGraphicsPluginLayoutSubMode? m_pluginLayoutSubMode;
        public NcGraphicsMeterPluginLayoutSubMode? m_meterPluginLayoutSubMode;
        public bool? m_dawDisconnected;
        public bool? m_identifyActive;
        public bool? m_layerSelectActive;
        public bool? m_meterPluginModeActive;
        public NcUf1MidZoneMode? m_midZoneMode;
        public bool? m_soloActive;
        public ControlRoomCore.Plugin.Protobuf.MeterPluginRtaPeakHold? m_rtaMeterPeakHold;
        public ControlRoomCore.Plugin.Protobuf.MeterPluginAnalogueMetersPeakHold? m_analogueMetersPeakHold;
        public ControlRoomCore.Plugin.Protobuf.MeterPluginAnalogueMetersDualFormat? m_analogueMetersDualFormat;
        public byte? m_prePost;
        public byte? m_muteSel;
        public byte? m_topStrSel;
        public byte? m_midZoneHighlighted;
        public byte? m_topZoneOn;
        public byte? m_dbLabelOn;

        // mid zone:
        public byte[] m_compMeterValues; // abstracted representation of a bar meter
        public byte[] m_gateMeterValues; // abstracted representation of a bar meter
        public DawAutoMode[] m_dawAutoModeValues; // array of 4 auto mode values for 4 top buttons
        public DawAutoStatus[] m_dawAutoStatusValues; // array of 4 auto status values for 4 top buttons

        // low zone:
        public NucleusXGraphicsLowZoneMode[] m_lowZoneModes; // array of 4 mode values for 4 low buttons
        public NcUf1LowbarColourMode[] m_lowZoneColours; // array of 4 colour values for 4 low buttons
        public BarValueDisplayMode[] m_barDisplayModes; // array of 4 display mode values for low zone
        public ushort[] m_lowBarValues; // array of 4 low zone bars

        // arrow key control modes
        public byte? m_lowZoneArrows;

        // strings of Uf1 widget (three areas: top string, mid zone string and low zone strings)
        public string[] m_topStringValues; // array of 4 values, 1 per top button
        public string[] m_trackNameValues; // optional, to be used in Lexicon
        public string[] m_lowStringValues; // array of 4 values, 1 per low button
        public string[] m_chanSlotStringValues; // array of 4 values, 1 per low button
        public bool? m_convertTopStringValuesToUpperCase;
        public bool? m_digitalMetersTruePeak;

        // Abstracted representation of a text meter, mode control string
        public string[] m_meterValueStringArray;

        // Abstracted representation of a dB meter, mute control strings
        public string[] m_stringArray;

        // Other state
        public byte? m_stringArraySelect; // Decides which strings array we are talking about
        public byte? m_stringArrayActive; // Decides which string in a given string array we are talking about
        public byte? m_graphPersistenceFrames;
        public byte? m_graphHighlightIndex;
        public byte? m_scrollbarPercentage;

        // Top status values
        public LedColourType[] m_topBgColours; // array of 4 Meter/State colours for 4 top buttons
        public ControlRoomCore.Plugin.Protobuf.MeterPluginRtaScaleTop? m_rtaTopScale;
        public ControlRoomCore.Plugin.Protobuf.MeterPluginRtaScaleBottom? m_rtaBottomScale;
        public ControlRoomCore.Plugin.Protobuf.MeterPluginRtaSelectedBand? m_rtaSelectedBand;
        public byte[] m_rtaMeterValues;
        public byte[] m_meterValues;
        public byte[] m_meterPeakValues;
        public byte[] m_meterPeakHoldValues; 
        public byte? m_metersOverloadValues;
        /// <summary>
        /// The value runs from -64 at full left to +64 at full right, so 0 is centre. That is why
        /// Init sets it to 0.
        /// </summary>
        public sbyte? m_stereoBalance; // L/R Balance -64 indicates Full Left, +64 indicates Full Right
        /// <summary>
        /// The value runs from -32 at fully out of phase to +32 at fully in phase. Init's 0 sits at
        /// the midpoint of that range.
        /// </summary>
        public sbyte? m_correlation; // -32 indicates Full Out-of-Phase (uses negative column meter), +32 indicates full In-Phase (uses positive column meter)
        public byte[] m_lissajousData;
        // Other Information
        public string[] m_chanTypeStringValues; // optional, to be used in Lexicon

        // Timecode Mode
        public byte[] m_timecodeSegmentDigits;

        public string m_selectAssignString;

        // Equalizer Graph
        public EQGraphScaleData m_eqScaleData;
        /// <summary>
        /// This is held as a read-only list, so copies build a new List&lt;float&gt; rather than
        /// cloning an array.
        /// </summary>
        public IReadOnlyList<float> m_eqGraphData;

        public TileObjectDisplayMode? m_timecodeMode;

        /// <summary>
        /// Sets the full default display state. Every array gets its fixed length here, which means
        /// Init, ResetToNulls and DeepCopy must be kept in step whenever a field is added.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Encoder initial values
            m_testChannelEncoderValue = 0.0;
            m_testChannelEncoderColour = LedColourType.Off;

            m_testJogWheelEncoderValue = 0.0;
            m_testJogWheelEncoderColour = LedColourType.Off;

            m_testScreenEncoder1Value = 0.0;
            m_testScreenEncoder2Value = 0.0;
            m_testScreenEncoder3Value = 0.0;
            m_testScreenEncoder4Value = 0.0;

            m_testScreenEncoder1Colour = LedColourType.Off;
            m_testScreenEncoder2Colour = LedColourType.Off;
            m_testScreenEncoder3Colour = LedColourType.Off;
            m_testScreenEncoder4Colour = LedColourType.Off;

            // Mode state that user can update.
            m_layerOption = LayerOption.NoMajorAdjustments;
            m_topMode = NcGraphicsTopMode.Normal;
            m_huiLayoutSubMode = NcGraphicsHuiLayoutSubMode.Normal;
            m_mcuLayoutSubMode = NcGraphicsMcuLayoutSubMode.Normal;
            m_pluginLayoutSubMode = NcGraphicsPluginLayoutSubMode.Plugin;
            m_meterPluginLayoutSubMode = NcGraphicsMeterPluginLayoutSubMode.Manual;

            m_dawDisconnected = false; 
            m_identifyActive = false;
            m_layerSelectActive = false;
            m_meterPluginModeActive = false;
            m_midZoneMode = NcUf1MidZoneMode.Encoders;
            m_soloActive = false;
            m_rtaMeterPeakHold = ControlRoomCore.Plugin.Protobuf.MeterPluginRtaPeakHold.Off;
            m_analogueMetersPeakHold = ControlRoomCore.Plugin.Protobuf.MeterPluginAnalogueMetersPeakHold.Off;
            m_analogueMetersDualFormat = ControlRoomCore.Plugin.Protobuf.MeterPluginAnalogueMetersDualFormat.Off;
            m_prePost = 0;
            m_muteSel = 0;
            m_topStrSel = 0;
            m_midZoneHighlighted = 0;
            m_topZoneOn = 0;
            m_dbLabelOn = 0;

            // mid zone:
            m_compMeterValues = new byte[MAX_NUM_BAR_VALUES]; // abstracted representation of a bar meter
            m_gateMeterValues = new byte[MAX_NUM_BAR_VALUES]; // abstracted representation of a bar meter
            // Enumerable.Repeat fills each of the MAX_NUM_BAR_VALUES slots with the same default,
            // which gives one entry per button.
            m_dawAutoModeValues = Enumerable.Repeat(DawAutoMode.Off, MAX_NUM_BAR_VALUES).ToArray(); // array of 4 auto mode values for 4 top buttons
            m_dawAutoStatusValues = Enumerable.Repeat(DawAutoStatus.Ustored, MAX_NUM_BAR_VALUES).ToArray(); // array of 4 auto status values for 4 top buttons

            // low zone:
            m_lowZoneModes = Enumerable.Repeat(NucleusXGraphicsLowZoneMode.None, MAX_NUM_BAR_VALUES).ToArray(); // array of 4 mode values for 4 low buttons
            m_lowZoneColours = Enumerable.Repeat(NcUf1LowbarColourMode.Normal, MAX_NUM_BAR_VALUES).ToArray(); // array of 4 colour values for 4 low buttons
            m_barDisplayModes = Enumerable.Repeat(BarValueDisplayMode.Value, MAX_NUM_BAR_VALUES).ToArray(); // array of 4 display mode values for low zone
            m_lowBarValues = new ushort[MAX_NUM_BAR_VALUES]; // array of 4 low zone bars

            // strings of Uf1 widget (three areas: top string, mid zone string and low zone strings)
            m_topStringValues = Enumerable.Repeat(String.Empty, MAX_NUM_BAR_VALUES).ToArray(); // array of 4 values, 1 per top button
            m_trackNameValues = Enumerable.Repeat(String.Empty, MAX_NUM_BAR_VALUES).ToArray(); // optional, to be used in Lexicon
            m_lowStringValues = Enumerable.Repeat(string.Empty, MAX_NUM_BAR_VALUES).ToArray(); // array of 4 values, 1 per low button
            m_chanSlotStringValues = Enumerable.Repeat(string.Empty, MAX_NUM_BAR_VALUES).ToArray(); // array of 4 values, 1 per low button
            m_convertTopStringValuesToUpperCase = false;
            m_digitalMetersTruePeak = false;

            // abstracted representation of a text meter, mode control string
            m_meterValueStringArray = Enumerable.Repeat(string.Empty, 8).ToArray();

            // abstracted representation of a dB meter, mute control strings
            m_stringArray = Enumerable.Repeat(string.Empty, 8).ToArray();

            // Other state
            m_stringArraySelect = 0; // decides which strings array we are talking about
            m_stringArrayActive = 0; // decides which string in a given string array we are talking about
            m_graphPersistenceFrames = 0;
            m_graphHighlightIndex = 0;
            m_scrollbarPercentage = 0;

            // Top status values
            m_topBgColours = Enumerable.Repeat(LedColourType.Off, MAX_NUM_BAR_VALUES).ToArray(); // array of 4 Meter/State colours for 4 top buttons
            m_rtaTopScale = ControlRoomCore.Plugin.Protobuf.MeterPluginRtaScaleTop.N20;
            m_rtaBottomScale = ControlRoomCore.Plugin.Protobuf.MeterPluginRtaScaleBottom.Min62;
            m_rtaSelectedBand = ControlRoomCore.Plugin.Protobuf.MeterPluginRtaSelectedBand.Off;
            // The RTA meter has a fixed 62-entry buffer, which is the range that index-based
            // readers may use.
            m_rtaMeterValues = new byte[62];
            // The two-entry meter arrays give one slot per side, and the peak and peak-hold arrays
            // match that length.
            m_meterValues = new byte[2];
            m_meterPeakValues = new byte[2];
            m_meterPeakHoldValues = new byte[2];
            m_metersOverloadValues = 0;
            m_stereoBalance = 0;
            m_correlation = 0;
            // The Lissajous buffer is allocated at its full fixed size for every Init, so this
            // call costs about 17 KB each time.
            m_lissajousData = new byte[17113];

            // Other Information
            m_chanTypeStringValues = Enumerable.Repeat(string.Empty, 8).ToArray(); // optional, to be used in Lexicon
            
            // Timecode Mode
            m_timecodeSegmentDigits = new byte[10];

            m_selectAssignString = String.Empty;
            // new EQGraphScaleData() leaves every scale member null, so after Init the EQ scale
            // still reads as unset.
            m_eqScaleData = new EQGraphScaleData();
            // The graph data starts as an empty list, not null, so after Init it means "no points"
            // rather than "unchanged".
            m_eqGraphData = new List<float>();
            m_timecodeMode = TileObjectDisplayMode.Hidden;

            m_lowZoneArrows = 0;
        }

        /// <summary>
        /// Sets every field to null so that a partial update carries only the values a caller then
        /// assigns; null means "leave unchanged", not zero or empty. Any new field must be cleared
        /// here as well, or it would leak a stale value into partial updates.
        /// </summary>
        public override void ResetToNulls()
        {
            base.ResetToNulls();

            // Encoder initial values
            m_testChannelEncoderValue = null;
            m_testChannelEncoderColour = null;
            m_testJogWheelEncoderValue = null;
            m_testJogWheelEncoderColour = null;
            m_testScreenEncoder1Value = null;
            m_testScreenEncoder2Value = null;
            m_testScreenEncoder3Value = null;
            m_testScreenEncoder4Value = null;
            m_testScreenEncoder1Colour = null;
            m_testScreenEncoder2Colour = null;
            m_testScreenEncoder3Colour = null;
            m_testScreenEncoder4Colour = null;

            // Mode state that user can update.
            m_layerOption = null;
            m_topMode = null;
            m_huiLayoutSubMode = null;
            m_mcuLayoutSubMode = null;
            m_pluginLayoutSubMode = null;
            m_meterPluginLayoutSubMode = null;
            m_dawDisconnected = null;
            m_identifyActive = null;
            m_layerSelectActive = null;
            m_meterPluginModeActive = null;
            m_midZoneMode = null;
            m_soloActive = null;
            m_rtaMeterPeakHold = null;
            m_analogueMetersPeakHold = null;
            m_analogueMetersDualFormat = null;
            m_prePost = null;
            m_muteSel = null;
            m_topStrSel = null;
            m_midZoneHighlighted = null;
            m_topZoneOn = null;
            m_dbLabelOn = null;

            // mid zone:
            m_compMeterValues = null; // abstracted representation of a bar meter
            m_gateMeterValues = null; // abstracted representation of a bar meter
            m_dawAutoModeValues = null;
            m_dawAutoStatusValues = null;

            // low zone:
            m_lowZoneModes = null;
            m_lowZoneColours = null;
            m_barDisplayModes = null;
            m_lowBarValues = null;

            // strings of Uf1 widget (three areas: top string, mid zone string and low zone strings)
            m_topStringValues = null;
            m_trackNameValues = null;
            m_lowStringValues = null;
            m_chanSlotStringValues = null;
            m_convertTopStringValuesToUpperCase = null;
            m_digitalMetersTruePeak = null;

            // abstracted representation of a text meter, mode control string
            m_meterValueStringArray = null;

            // abstracted representation of a dB meter, mute control strings
            m_stringArray = null;

            // Other state
            m_stringArraySelect = null;
            m_stringArrayActive = null;
            m_graphPersistenceFrames = null;
            m_graphHighlightIndex = null;
            m_scrollbarPercentage = null;

            // Top status values
            m_topBgColours = null;
            m_rtaTopScale = null;
            m_rtaBottomScale = null;
            m_rtaSelectedBand = null;
            m_rtaMeterValues = null;
            m_meterValues = null;
            m_meterPeakValues = null;
            m_meterPeakHoldValues = null;
            m_metersOverloadValues = null;
            m_stereoBalance = null;
            m_correlation = null;
            m_lissajousData = null;

            // Other Information
            m_chanTypeStringValues = null;

            // Timecode
            m_timecodeSegmentDigits = null;

            m_selectAssignString = null;

            // m_eqScaleData is a struct field and cannot be set to null, so each member is cleared
            // one at a time to mark the whole scale as unset.
            m_eqScaleData.MinDbVal = null;
            m_eqScaleData.MaxDbVal = null;
            m_eqScaleData.MinXPos = null;
            m_eqScaleData.MaxXPos = null;
            m_eqScaleData.IsUpdated = null;
            m_eqGraphData = null;
            m_timecodeMode = null;
            m_lowZoneArrows = null;
        }

        /// <summary>
        /// Deep copy the contents of the given UpdateInfoForQuanoVia into this object.
        /// Generally used so that given main update, we can make a copy of it, and we can then modify this
        /// partial update objects without affecting the main update object.
        /// </summary>
        public override void DeepCopy(UpdateInfoForQuanoVia info)
        {
            base.DeepCopy(info);
            // The base class has already copied its own fields; from here on only fields of this
            // derived type are copied.
            Uf1LargeDisplayUpdateInfo infoAppropriate = info as Uf1LargeDisplayUpdateInfo;

            // A source of any other update type cannot supply these fields, so the method asserts
            // and returns. Fields not yet copied keep whatever values they held before the call.
            if (infoAppropriate == null)
            {
                PriroraAssert.Fail("Uf1 tile large display unable to deep copy invalid UpdateInfo");
                return;
            }

            // Encoder initial values
            m_testChannelEncoderValue = infoAppropriate.m_testChannelEncoderValue;
            m_testChannelEncoderColour = infoAppropriate.m_testChannelEncoderColour;
            m_testJogWheelEncoderValue = infoAppropriate.m_testJogWheelEncoderValue;
            m_testJogWheelEncoderColour = infoAppropriate.m_testJogWheelEncoderColour;
            m_testScreenEncoder1Value = infoAppropriate.m_testScreenEncoder1Value;
            m_testScreenEncoder2Value = infoAppropriate.m_testScreenEncoder2Value;
            m_testScreenEncoder3Value = infoAppropriate.m_testScreenEncoder3Value;
            m_testScreenEncoder4Value = infoAppropriate.m_testScreenEncoder4Value;
            m_testScreenEncoder1Colour = infoAppropriate.m_testScreenEncoder1Colour;
            m_testScreenEncoder2Colour = infoAppropriate.m_testScreenEncoder2Colour;
            m_testScreenEncoder3Colour = infoAppropriate.m_testScreenEncoder3Colour;
            m_testScreenEncoder4Colour = infoAppropriate.m_testScreenEncoder4Colour;

            // Mode state that user can update.
            m_layerOption = infoAppropriate.m_layerOption;
            m_topMode = infoAppropriate.m_topMode;
            m_huiLayoutSubMode = infoAppropriate.m_huiLayoutSubMode;
            m_mcuLayoutSubMode = infoAppropriate.m_mcuLayoutSubMode;
            m_pluginLayoutSubMode = infoAppropriate.m_pluginLayoutSubMode;
            m_meterPluginLayoutSubMode = infoAppropriate.m_meterPluginLayoutSubMode;
            m_dawDisconnected = infoAppropriate.m_dawDisconnected;
            m_identifyActive = infoAppropriate.m_identifyActive;
            m_layerSelectActive = infoAppropriate.m_layerSelectActive;
            m_meterPluginModeActive = infoAppropriate.m_meterPluginModeActive;
            m_midZoneMode = infoAppropriate.m_midZoneMode;
            m_soloActive = infoAppropriate.m_soloActive;
            m_rtaMeterPeakHold = infoAppropriate.m_rtaMeterPeakHold;
            m_analogueMetersPeakHold = infoAppropriate.m_analogueMetersPeakHold;
            m_analogueMetersDualFormat = infoAppropriate.m_analogueMetersDualFormat;
            m_prePost = infoAppropriate.m_prePost;
            m_muteSel = infoAppropriate.m_muteSel;
            m_topStrSel = infoAppropriate.m_topStrSel;
            m_midZoneHighlighted = infoAppropriate.m_midZoneHighlighted;
            m_topZoneOn = infoAppropriate.m_topZoneOn;
            m_dbLabelOn = infoAppropriate.m_dbLabelOn;

            // mid zone:
            this.DeepCopyArray(infoAppropriate.m_compMeterValues, ref m_compMeterValues); // abstracted representation of a bar meter
            this.DeepCopyArray(infoAppropriate.m_gateMeterValues, ref m_gateMeterValues); // abstracted representation of a bar meter
            this.DeepCopyArray(infoAppropriate.m_dawAutoModeValues, ref m_dawAutoModeValues);
            this.DeepCopyArray(infoAppropriate.m_dawAutoStatusValues, ref m_dawAutoStatusValues);

            // low zone:
            this.DeepCopyArray(infoAppropriate.m_lowZoneModes, ref m_lowZoneModes);
            this.DeepCopyArray(infoAppropriate.m_lowZoneColours, ref m_lowZoneColours);
            this.DeepCopyArray(infoAppropriate.m_barDisplayModes, ref m_barDisplayModes);
            this.DeepCopyArray(infoAppropriate.m_lowBarValues, ref m_lowBarValues);


            // strings of Uf1 widget (three areas: top string, mid zone string and low zone strings)
            this.DeepCopyArray(infoAppropriate.m_topStringValues, ref m_topStringValues);
            this.DeepCopyArray(infoAppropriate.m_trackNameValues, ref m_trackNameValues);
            this.DeepCopyArray(infoAppropriate.m_lowStringValues, ref m_lowStringValues);
            this.DeepCopyArray(infoAppropriate.m_chanSlotStringValues, ref m_chanSlotStringValues);
            m_convertTopStringValuesToUpperCase = infoAppropriate.m_convertTopStringValuesToUpperCase;
            m_digitalMetersTruePeak = infoAppropriate.m_digitalMetersTruePeak;

            // abstracted representation of text meters, mode control strings
            this.DeepCopyArray(infoAppropriate.m_meterValueStringArray, ref m_meterValueStringArray);

            // abstracted representation of dB meters, mute control strings
            this.DeepCopyArray(infoAppropriate.m_stringArray, ref m_stringArray);

            // Other state
            m_stringArraySelect = infoAppropriate.m_stringArraySelect;
            m_stringArrayActive = infoAppropriate.m_stringArrayActive;
            m_graphPersistenceFrames = infoAppropriate.m_graphPersistenceFrames;
            m_graphHighlightIndex = infoAppropriate.m_graphHighlightIndex;
            m_scrollbarPercentage = infoAppropriate.m_scrollbarPercentage;

            // Top status values
            this.DeepCopyArray(infoAppropriate.m_topBgColours, ref m_topBgColours);
            m_rtaTopScale = infoAppropriate.m_rtaTopScale;
            m_rtaBottomScale = infoAppropriate.m_rtaBottomScale;
            m_rtaSelectedBand = infoAppropriate.m_rtaSelectedBand;
            this.DeepCopyArray(infoAppropriate.m_rtaMeterValues, ref m_rtaMeterValues);
            this.DeepCopyArray(infoAppropriate.m_meterValues, ref m_meterValues);
            // Peak-hold is copied before peak here, the reverse of the field order; the two copies
            // are independent, so the order has no effect.
            this.DeepCopyArray(infoAppropriate.m_meterPeakHoldValues, ref m_meterPeakHoldValues);
            this.DeepCopyArray(infoAppropriate.m_meterPeakValues, ref m_meterPeakValues);
            m_metersOverloadValues = infoAppropriate.m_metersOverloadValues;
            m_stereoBalance = infoAppropriate.m_stereoBalance;
            m_correlation = infoAppropriate.m_correlation;
            this.DeepCopyArray(infoAppropriate.m_lissajousData, ref m_lissajousData);

            // Other Information
            this.DeepCopyArray(infoAppropriate.m_chanTypeStringValues, ref m_chanTypeStringValues);

            // Timecode
            this.DeepCopyArray(infoAppropriate.m_timecodeSegmentDigits, ref m_timecodeSegmentDigits);

            m_selectAssignString = infoAppropriate.m_selectAssignString;

            // EQGraphScaleData is a struct, so this assignment copies all five nullable fields by
            // value; later edits to this copy never reach the source update.
            m_eqScaleData = infoAppropriate.m_eqScaleData;
            // The list is rebuilt rather than shared, so the copy can be changed without touching
            // the source; a null source stays null and keeps the "unset" meaning for partial
            // updates.
            m_eqGraphData = infoAppropriate.m_eqGraphData == null ? null : new List<float>(infoAppropriate.m_eqGraphData);
            m_timecodeMode = infoAppropriate.m_timecodeMode;
            m_lowZoneArrows = infoAppropriate.m_lowZoneArrows;
        }
    }
}
