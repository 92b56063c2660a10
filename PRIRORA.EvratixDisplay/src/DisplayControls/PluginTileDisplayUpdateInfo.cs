/*
 * Carries one plugin tile display update as nullable fields, one per display element, which the
 * three overrides move between states. Init fills every field with a concrete default,
 * ResetToNulls sets every field to null, and DeepCopy takes every field from another
 * PluginTileDisplayUpdateInfo. Each override calls its base version first, so the inherited fields
 * go through the same step before this class touches its own. A field added here needs a line in
 * all three methods, or it keeps a stale value across resets and copies.
 */
namespace PRIRORA.EvratixDisplay.DisplayControls
{
    using PRIRORA.ControlRoomCore.Plugin.Protobuf;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkTypes.Enums;
    using PRIRORA.UtilsLib;
    using System.Collections.Generic;
    using System.Linq;

    public class PluginTileDisplayUpdateInfo : UpdateInfoForQuanoVia
    {
        public LedColourType? m_backSwitch;

        public LedColourType? m_confirmSwitch;

        public NcUc1GraphicsMode? m_graphicsMode;

        public string? m_topStringValue;

        public IReadOnlyList<string>? m_chanMenuStrings;

        public string? m_chanValueString;

        public IReadOnlyList<string>? m_compMenuStrings;

        public string? m_compValueString;

        public IReadOnlyList<string>? m_fullMenuStrings;

        public IReadOnlyList<string>? m_presetMenuStrings;

        public string? m_returnString;

        public byte? m_scrollbarPercentage;

        public bool? m_confirmFlag;

        public bool? m_chanStripSelectActive;

        public bool? m_busCompSelectActive;

        public ChannelStripRoutingType? m_routingOrder;

        public bool? m_transportStopActive;

        public bool? m_transportPlayActive;

        public string? m_chanTypeString;

        public LedColourType? m_topBgColour;

        // extended functions integration
        public IReadOnlyList<string>? m_extendedFunctionStrings;
        public string? m_extendedFunctionsValueString;
        public string? m_extendedFunctionsUnitsString;
        public IReadOnlyList<NcUc1ExtendedFunctionsLedArrayLedBrightness>? m_extendedFunctionLedArrayBrightnesses;
        public bool? m_extendedFunctionInvalid;
        public bool? m_extendedFunctionDimmed;

        /// <summary>
        /// The defaults are: LEDs LED_ALL_OFF, graphics mode NoFunction, routing
        /// ChannelStripRoutingNone, empty strings, false flags and a zero scrollbar. The one
        /// exception is m_extendedFunctionInvalid, which starts true.
        /// </summary>
        public override void Init()
        {
            base.Init();
            m_backSwitch = LedColourType.LED_ALL_OFF;
            m_confirmSwitch = LedColourType.LED_ALL_OFF;
            m_graphicsMode = NcUc1GraphicsMode.NoFunction;
            m_topStringValue = string.Empty;
            // A new string[3] holds three null entries, not empty strings. The fixed sizes are 3
            // for m_chanMenuStrings, m_compMenuStrings and m_extendedFunctionStrings, 5 for
            // m_fullMenuStrings and 2 for m_presetMenuStrings.
            m_chanMenuStrings = new string[3];
            m_chanValueString = string.Empty;
            m_compMenuStrings = new string[3];
            m_compValueString = string.Empty;
            m_fullMenuStrings = new string[5];
            m_presetMenuStrings = new string[2];
            m_returnString = string.Empty;
            m_scrollbarPercentage = 0;
            m_confirmFlag = false;
            m_chanStripSelectActive = false;
            m_busCompSelectActive = false;
            m_routingOrder = ChannelStripRoutingType.ChannelStripRoutingNone;
            m_transportStopActive = false;
            m_transportPlayActive = false;
            m_chanTypeString = string.Empty;
            m_topBgColour = LedColourType.LED_ALL_OFF;
            // extended functions integration
            m_extendedFunctionStrings = new string[3];
            m_extendedFunctionsValueString = string.Empty;
            m_extendedFunctionsUnitsString = string.Empty;
            // Builds twelve Off entries, then sets index 11, the last one, to Bright, so the
            // default list is eleven Off followed by one Bright.
            var ledArrayBrigtnesses = Enumerable.Repeat(NcUc1ExtendedFunctionsLedArrayLedBrightness.Off, 12).ToList();
            ledArrayBrigtnesses[11] = NcUc1ExtendedFunctionsLedArrayLedBrightness.Bright;
            m_extendedFunctionLedArrayBrightnesses = ledArrayBrigtnesses;
            m_extendedFunctionInvalid = true;
            m_extendedFunctionDimmed = false;
        }

        /// <summary>
        /// Sets every field of this class to null after the base fields are cleared, leaving no
        /// default values behind; a later Init call restores them.
        /// </summary>
        public override void ResetToNulls()
        {
            base.ResetToNulls();
            m_backSwitch = null;
            m_confirmSwitch = null;
            m_graphicsMode = null;
            m_topStringValue = null;
            m_chanMenuStrings = null;
            m_chanValueString = null;
            m_compMenuStrings = null;
            m_compValueString = null;
            m_fullMenuStrings = null;
            m_presetMenuStrings = null;
            m_returnString = null;
            m_scrollbarPercentage = null;
            m_confirmFlag = null;
            m_chanStripSelectActive = null;
            m_busCompSelectActive = null;
            m_routingOrder = null;
            m_transportStopActive = null;
            m_transportPlayActive = null;
            m_chanTypeString = null;
            m_topBgColour = null;
            // extended functions integration
            m_extendedFunctionStrings = null;
            m_extendedFunctionsValueString = null;
            m_extendedFunctionsUnitsString = null;
            m_extendedFunctionLedArrayBrightnesses = null;
            m_extendedFunctionInvalid = null;
            m_extendedFunctionDimmed = null;
        }

        /// <summary>
        /// Copies the base fields first, then this class's fields one by one. Nullable value fields
        /// are duplicated, while the list fields are assigned by reference, so both objects then
        /// point to the same list instances.
        /// </summary>
        public override void DeepCopy(UpdateInfoForQuanoVia info)
        {
            base.DeepCopy(info);
            // A null info, or one of another UpdateInfoForQuanoVia type, fails this pattern. The
            // method then reports through PriroraAssert.Fail and returns, with the base fields
            // already copied and this class's fields left as they were.
            if (info is not PluginTileDisplayUpdateInfo pluginTileUpdateInfo)
            {
                PriroraAssert.Fail("Plugin Tile unable to deep copy invalid UpdateInfo");
                return;
            }
            m_backSwitch = pluginTileUpdateInfo.m_backSwitch;
            m_confirmSwitch = pluginTileUpdateInfo.m_confirmSwitch;
            m_graphicsMode = pluginTileUpdateInfo.m_graphicsMode;
            m_topStringValue = pluginTileUpdateInfo.m_topStringValue;
            m_chanMenuStrings = pluginTileUpdateInfo.m_chanMenuStrings;
            m_chanValueString = pluginTileUpdateInfo.m_chanValueString;
            m_compMenuStrings = pluginTileUpdateInfo.m_compMenuStrings;
            m_compValueString = pluginTileUpdateInfo.m_compValueString;
            m_fullMenuStrings = pluginTileUpdateInfo.m_fullMenuStrings;
            m_presetMenuStrings = pluginTileUpdateInfo.m_presetMenuStrings;
            m_returnString = pluginTileUpdateInfo.m_returnString;
            m_scrollbarPercentage = pluginTileUpdateInfo.m_scrollbarPercentage;
            m_confirmFlag = pluginTileUpdateInfo.m_confirmFlag;
            m_chanStripSelectActive = pluginTileUpdateInfo.m_chanStripSelectActive;
            m_busCompSelectActive = pluginTileUpdateInfo.m_busCompSelectActive;
            m_routingOrder = pluginTileUpdateInfo.m_routingOrder;
            m_transportStopActive = pluginTileUpdateInfo.m_transportStopActive;
            m_transportPlayActive = pluginTileUpdateInfo.m_transportPlayActive;
            m_chanTypeString = pluginTileUpdateInfo.m_chanTypeString;
            m_topBgColour = pluginTileUpdateInfo.m_topBgColour;
            // extended functions integration
            m_extendedFunctionStrings = pluginTileUpdateInfo.m_extendedFunctionStrings;
            m_extendedFunctionsValueString = pluginTileUpdateInfo.m_extendedFunctionsValueString;
            m_extendedFunctionsUnitsString = pluginTileUpdateInfo.m_extendedFunctionsUnitsString;
            // Like the string lists, the brightness list is shared with the source rather than
            // rebuilt.
            m_extendedFunctionLedArrayBrightnesses = pluginTileUpdateInfo.m_extendedFunctionLedArrayBrightnesses;
            m_extendedFunctionInvalid = pluginTileUpdateInfo.m_extendedFunctionInvalid;
            m_extendedFunctionDimmed = pluginTileUpdateInfo.m_extendedFunctionDimmed;
        }
    }
}
