/*
 * Drives a tile screen over a serial link and turns assigner control events into graphics-object
 * messages. The constructor registers controls whose callbacks check their event args and compare
 * against CurrentInfo. Under CurrentAndUpdateInfoLock they copy changed values into UpdateInfo,
 * then call Update. DoDisplayUpdate then reads the fields set in its update info and keeps
 * layout-related state in latestValues between calls. That state decides the layout message and
 * which top string and comp-menu strings are sent. Eleven nested ring LEDs and a units/value
 * dimmer report brightness changes, which are cut down to four levels and packed two bits each
 * into a three-byte LED-array message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    /// <summary>
    /// Each display field appears in three places. DefaultInfo holds the value used when a callback
    /// receives null args. CurrentInfo holds the last accepted value, so repeats are dropped.
    /// UpdateInfo holds the pending changes, where a null or empty nullable means the field is
    /// untouched. Callbacks write both CurrentInfo and UpdateInfo inside CurrentAndUpdateInfoLock,
    /// so the compare and the two writes happen as one step with respect to other callbacks that
    /// take the same lock.
    /// </summary>
    public class PluginTileDisplay : QuanoViaControl<PluginTileDisplayUpdateInfo, PluginTileDisplayLatestValues>
    {
        #region Constants and fields

        /// <summary>
        /// Character limits for single-string graphics objects. SendGraphicsObjectString logs a
        /// warning for longer text and cuts it to this many characters before sending.
        /// </summary>
        public const int TopStringMaxLength = 18;
        /// <summary>
        /// Per-entry field width for the channel menu list. Each entry is padded with '\0' or cut
        /// to exactly 12 bytes, so the three entries make a 36-byte payload after the object id.
        /// </summary>
        public const int ChanMenuDataStringMaxLength = 12;
        /// <summary>
        /// The list sent for the channel menu must hold exactly this many entries;
        /// SendGraphicsObjectStringList asserts the count.
        /// </summary>
        public const int ChanMenuNumStrings = 3;
        public const int ChanCtrlValueStringMaxLength = 12;
        /// <summary>
        /// Field width for each comp-menu entry. Channel-strip, preset and extended-functions
        /// strings all go through this same three-slot, 14-byte layout.
        /// </summary>
        public const int CompMenuDataStringMaxLength = 14;
        public const int CompMenuNumStrings = 3;
        public const int CompMenuFpLegendedStringPosition = 1;
        public const int CompCtrlValueStringMaxLength = 14;
        /// <summary>
        /// The full menu list is five fixed 15-byte fields, giving a 75-byte payload after the
        /// object id.
        /// </summary>
        public const int FullMenuDataStringMaxLength = 15;
        public const int FullMenuNumStrings = 5;
        public const int PresetMenuStringMaxLength = 14;
        /// <summary>
        /// Preset strings arrive as two entries. DoDisplayUpdate reads indexes 0 and 1 and puts an
        /// empty string in front of them to fill the three comp-menu slots.
        /// </summary>
        public const int PresetMenuNumStrings = 2;
        public const int ExtendedFunctionsListMaxLength = 14;
        public const int ExtendedFunctionsModeNumStrings = 3;
        public const int ExtendedFunctionsFpLegendedStringPosition = 1;
        public const int ReturnStringMaxLength = 14;

        /// <summary>
        /// Law built by the scrollbar control's prepare event with a maximum of 100. The scrollbar
        /// display handler reads whichever law the latest prepare event left here to turn its value
        /// into a byte.
        /// </summary>
        private ILaw m_scrollBarLaw;
        private const int ScrollbarMaxPercentage = 100;

        public const int ExtendedFunctionsValueStringMaxLength = 5;
        /// <summary>
        /// Value text shown when the extended-functions units/value displayer reports null args;
        /// the units are cleared and the function is marked invalid at the same time.
        /// </summary>
        private const string ExtendedFunctionsOutputInvalidValueString = "N/A";
        public const int ExtendedFunctionsUnitsStringMaxLength = 3;
        /// <summary>
        /// Number of ring LED objects created in the constructor, indexes 0 to 10. The LED array
        /// has one more slot, index 11, driven by the units-and-value dimmer.
        /// </summary>
        private const int ExtendedFunctionsNumLedRingLeds = 11;
        /// <summary>
        /// Twelve brightness entries at two bits each fill exactly three bytes in
        /// SendGraphicsExtendedFunctionsLedArrayBrightnesses.
        /// </summary>
        public const int ExtendedFunctionsLedArraySize = 12;
        public const int ExtendedFunctionsLedArrayTextLedIndex = 11;
        public const int ChannelTypeStringMaxLength = 4;

        /// <summary>
        /// The source level is Warning, so the Verbose traces in this class are written only if the
        /// switch is raised elsewhere.
        /// </summary>
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource(nameof(PluginTileDisplay), SourceLevels.Warning);

        /// <summary>
        /// Four brightness steps given to the LedRingDisplay. Entries 1 to 3 are also the lower
        /// bounds used by UpdateExtendedFunctionsLedFromPercentage. Below 33 maps to OFF, 33 up to
        /// under 66 to LO_DIM, 66 up to under 100 to HI_DIM, and 100 or more to ON; for example, 50
        /// maps to LO_DIM.
        /// </summary>
        private static readonly double[] s_ledRingLedBrightnessPercentages = { 0, 33, 66, 100 };

        #endregion Constants and fields

        #region Constructors

        /// <summary>
        /// Builds every assigner control this display listens to and adds each one to the device.
        /// Handlers are attached before AddControl. Most handlers pass refs to one field in
        /// CurrentInfo and UpdateInfo, so a shared helper can compare and set that field for any
        /// control.
        /// </summary>
        public PluginTileDisplay(PriroraDevice device, QuanoVia quanoVia,
            AssignerRegularity assignerRegularity, int regular)
            : base(device, quanoVia, "Evratix.Pic.Screen", assignerRegularity, regular)
        {
            // Only a tile regular of 1 is accepted, and every control below is also created with
            // regular 1.
            PriroraAssert.Assert(regular == 1,
                "Invalid tile regular when creating PluginTileDisplay");
            PriroraAssert.Assert(device != null, "PluginTileDisplay was provided with an invalid PriroraDevice");

            // The two test switches only record an LED colour. DoDisplayUpdate draws these colours
            // as boxes while test mode is active and ignores them otherwise.
            EventAssignerControl displayBackSwitchCtrl =
                new EventAssignerControl("Evratix.Pic.Screen.Test.DisplayBackSwitch",
                    AssignerRegularity.LowLatency, 1);
            displayBackSwitchCtrl.DisplayChanged += (_, e) => UpdateLedColourTypeFromLedArgs(
                "TestDisplayBackSwitch", e,
                DefaultInfo.m_backSwitch,
                ref CurrentInfo.m_backSwitch, ref UpdateInfo.m_backSwitch
            );

            m_priroraDevice.AddControl(displayBackSwitchCtrl);

            EventAssignerControl displayConfirmSwitchCtrl =
                new EventAssignerControl("Evratix.Pic.Screen.Test.DisplayConfirmSwitch",
                    AssignerRegularity.LowLatency, 1);
            displayConfirmSwitchCtrl.DisplayChanged += (_, e) => UpdateLedColourTypeFromLedArgs(
                "TestDisplayConfirmSwitch", e,
                DefaultInfo.m_confirmSwitch,
                ref CurrentInfo.m_confirmSwitch, ref UpdateInfo.m_confirmSwitch
            );
            m_priroraDevice.AddControl(displayConfirmSwitchCtrl);

            // Graphics mode has its own handler because it expects enum args of NcUc1GraphicsMode
            // rather than one of the shared helper argument types.
            DisplayIfValidEventAssignerControl graphicsModeCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.GraphicsMode",
                    AssignerRegularity.LowLatency, 1);
            graphicsModeCtrl.DisplayIfValidChanged += GraphicsModeCtrl_DisplayChanged;
            m_priroraDevice.AddControl(graphicsModeCtrl);

            DisplayIfValidEventAssignerControl graphicsTopStringCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.TopString",
                    AssignerRegularity.LowLatency, 1);
            // The top-string value is stored in latestValues.TopString by DoDisplayUpdate. It is
            // only sent while no layout override such as "SELECT CHANNEL" is in force.
            graphicsTopStringCtrl.DisplayIfValidChanged += (_, e) => UpdateStringFromTextArgs(
                "TopString", e, DefaultInfo.m_topStringValue,
                ref CurrentInfo.m_topStringValue, ref UpdateInfo.m_topStringValue
            );

            m_priroraDevice.AddControl(graphicsTopStringCtrl);

            DisplayIfValidEventAssignerControl graphicsChanMenuStringsCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.ChanMenuStrings",
                    AssignerRegularity.LowLatency, 1);
            graphicsChanMenuStringsCtrl.DisplayIfValidChanged += (_, e) =>
                UpdateReadOnlyStringListFromStringListValueEventArgs(
                    "ChanMenuStrings", e, DefaultInfo.m_chanMenuStrings,
                    ref CurrentInfo.m_chanMenuStrings, ref UpdateInfo.m_chanMenuStrings
                );
            m_priroraDevice.AddControl(graphicsChanMenuStringsCtrl);

            // Besides being sent as text, the channel value string feeds layout: whether it is
            // blank selects the data byte for the routing and extended-functions layouts.
            DisplayIfValidEventAssignerControl graphicsChanValueStringCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.ChanValueText",
                    AssignerRegularity.LowLatency, 1);
            graphicsChanValueStringCtrl.DisplayIfValidChanged += (_, e) => UpdateStringFromTextArgs(
                "ChanValueText", e,
                DefaultInfo.m_chanValueString, ref CurrentInfo.m_chanValueString, ref UpdateInfo.m_chanValueString
            );
            m_priroraDevice.AddControl(graphicsChanValueStringCtrl);

            // Comp menu strings are kept in latestValues and only reach the screen when the mode
            // shows them, so a change here may be sent later on a layout switch.
            DisplayIfValidEventAssignerControl graphicsCompMenuStringsCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.CompMenuStrings",
                    AssignerRegularity.LowLatency, 1);
            graphicsCompMenuStringsCtrl.DisplayIfValidChanged += (_, e) =>
                UpdateReadOnlyStringListFromStringListValueEventArgs(
                    "CompMenuStrings", e, DefaultInfo.m_compMenuStrings,
                    ref CurrentInfo.m_compMenuStrings, ref UpdateInfo.m_compMenuStrings
                );
            m_priroraDevice.AddControl(graphicsCompMenuStringsCtrl);

            DisplayIfValidEventAssignerControl graphicsCompValueStringCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.CompValueText",
                    AssignerRegularity.LowLatency, 1);
            graphicsCompValueStringCtrl.DisplayIfValidChanged += (_, e) => UpdateStringFromTextArgs(
                "CompValueText", e,
                DefaultInfo.m_compValueString, ref CurrentInfo.m_compValueString, ref UpdateInfo.m_compValueString
            );
            m_priroraDevice.AddControl(graphicsCompValueStringCtrl);

            DisplayIfValidEventAssignerControl graphicsFullMenuStringsCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.FullMenuStrings",
                    AssignerRegularity.LowLatency, 1);
            graphicsFullMenuStringsCtrl.DisplayIfValidChanged += (_, e) =>
                UpdateReadOnlyStringListFromStringListValueEventArgs(
                    "FullMenuStrings", e, DefaultInfo.m_fullMenuStrings,
                    ref CurrentInfo.m_fullMenuStrings, ref UpdateInfo.m_fullMenuStrings
                );
            m_priroraDevice.AddControl(graphicsFullMenuStringsCtrl);

            // Preset menu strings share the comp-menu graphics object with the channel and
            // extended-function strings. Which list is sent depends on the current graphics mode.
            DisplayIfValidEventAssignerControl graphicsPresetMenuStringsCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.PresetMenuStrings",
                    AssignerRegularity.LowLatency, 1);
            graphicsPresetMenuStringsCtrl.DisplayIfValidChanged += (_, e) =>
                UpdateReadOnlyStringListFromStringListValueEventArgs(
                    "PresetMenuStrings", e, DefaultInfo.m_presetMenuStrings,
                    ref CurrentInfo.m_presetMenuStrings, ref UpdateInfo.m_presetMenuStrings
                );
            m_priroraDevice.AddControl(graphicsPresetMenuStringsCtrl);

            DisplayIfValidEventAssignerControl graphicsReturnStringCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.ReturnText",
                    AssignerRegularity.LowLatency, 1);
            graphicsReturnStringCtrl.DisplayIfValidChanged += (_, e) => UpdateStringFromTextArgs(
                "ReturnText", e,
                DefaultInfo.m_returnString, ref CurrentInfo.m_returnString, ref UpdateInfo.m_returnString
            );
            m_priroraDevice.AddControl(graphicsReturnStringCtrl);

            // The scrollbar uses a plain event control because it needs the prepare event as well.
            // Prepare builds m_scrollBarLaw with a maximum of 100, and display values are then
            // mapped through that law into the percentage byte.
            EventAssignerControl graphicsScrollbarCtrl =
                new EventAssignerControl("Evratix.Pic.Screen.Display.ScrollPercentage",
                    AssignerRegularity.LowLatency, 1);
            graphicsScrollbarCtrl.PrepareChanged += (_, e) =>
                UpdateLawFromPrepareArgs(e, ref m_scrollBarLaw, ScrollbarMaxPercentage);
            graphicsScrollbarCtrl.DisplayChanged += (_, e) => UpdateByteFromLawRealArgs(
                "ScrollPercentage", e, m_scrollBarLaw,
                DefaultInfo.m_scrollbarPercentage, ref CurrentInfo.m_scrollbarPercentage,
                ref UpdateInfo.m_scrollbarPercentage
            );
            m_priroraDevice.AddControl(graphicsScrollbarCtrl);

            DisplayIfValidEventAssignerControl graphicsConfirmFlag =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.ConfirmFlag",
                    AssignerRegularity.LowLatency, 1);
            graphicsConfirmFlag.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs(
                "ConfirmFlag", e,
                DefaultInfo.m_confirmFlag, ref CurrentInfo.m_confirmFlag, ref UpdateInfo.m_confirmFlag
            );
            m_priroraDevice.AddControl(graphicsConfirmFlag);

            // The channel-strip and bus-comp select flags take part in layout. In
            // CHANNEL_TYPE_MENU_ESC they pick the data byte and the top-string override.
            DisplayIfValidEventAssignerControl graphicsChanStripSelectActive =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.ChanStripSelectActiveFlag",
                    AssignerRegularity.LowLatency, 1);
            graphicsChanStripSelectActive.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs(
                "ChanStripSelectFlag", e,
                DefaultInfo.m_chanStripSelectActive, ref CurrentInfo.m_chanStripSelectActive,
                ref UpdateInfo.m_chanStripSelectActive
            );
            m_priroraDevice.AddControl(graphicsChanStripSelectActive);

            DisplayIfValidEventAssignerControl graphicsBusCompSelectActive =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.BusCompSelectActiveFlag",
                    AssignerRegularity.LowLatency, 1);
            graphicsBusCompSelectActive.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs(
                "BusCompSelectFlag", e,
                DefaultInfo.m_busCompSelectActive, ref CurrentInfo.m_busCompSelectActive,
                ref UpdateInfo.m_busCompSelectActive
            );
            m_priroraDevice.AddControl(graphicsBusCompSelectActive);

            // refer to method doc
            DisplayIfValidEventAssignerControl graphicsRoutingOrderCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.RoutingOrder",
                    AssignerRegularity.LowLatency, 1);
            graphicsRoutingOrderCtrl.DisplayIfValidChanged += RoutingOrderCtrl_DisplayChanged;
            m_priroraDevice.AddControl(graphicsRoutingOrderCtrl);

            // Stop and play flags are sent together as one key mask, so a change to either resends
            // both from latestValues.
            DisplayIfValidEventAssignerControl transportStopKeyStateCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.TransportStopActiveFlag",
                    AssignerRegularity.LowLatency, 1);
            transportStopKeyStateCtrl.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs(
                "StopActiveFlag", e,
                DefaultInfo.m_transportStopActive, ref CurrentInfo.m_transportStopActive,
                ref UpdateInfo.m_transportStopActive);
            m_priroraDevice.AddControl(transportStopKeyStateCtrl);

            DisplayIfValidEventAssignerControl transportPlayKeyStateCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.TransportPlayActiveFlag",
                    AssignerRegularity.LowLatency, 1);
            transportPlayKeyStateCtrl.DisplayIfValidChanged += (_, e) => UpdateBoolFromLedOrBoolArgs(
                "PlayActiveFlag", e,
                DefaultInfo.m_transportPlayActive, ref CurrentInfo.m_transportPlayActive,
                ref UpdateInfo.m_transportPlayActive);
            m_priroraDevice.AddControl(transportPlayKeyStateCtrl);

            DisplayIfValidEventAssignerControl graphicsChannelTypeStringCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.ChannelTypeText",
                    AssignerRegularity.LowLatency, 1);
            graphicsChannelTypeStringCtrl.DisplayIfValidChanged += (_, e)
                => UpdateStringFromTextArgs(
                    "ChannelTypeText", e, DefaultInfo.m_chanTypeString,
                    ref CurrentInfo.m_chanTypeString, ref UpdateInfo.m_chanTypeString
                );
            m_priroraDevice.AddControl(graphicsChannelTypeStringCtrl);

            // Top background colour is taken as enum args and sent as its numeric value in a
            // single byte.
            DisplayIfValidEventAssignerControl topBgColourCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.TopBgColour",
                    AssignerRegularity.LowLatency, 1);
            topBgColourCtrl.DisplayIfValidChanged += (_, e) => UpdateEnumFromEnumValueEventArgs(
                "TopBgColour", e,
                DefaultInfo.m_topBgColour, ref CurrentInfo.m_topBgColour, ref UpdateInfo.m_topBgColour
            );
            m_priroraDevice.AddControl(topBgColourCtrl);

            // Extended-functions strings are sent through the comp-menu object while the mode is
            // EXTENDED_FUNCTIONS_MODE.
            DisplayIfValidEventAssignerControl extendedFunctionsStringsCtrl =
                new DisplayIfValidEventAssignerControl("Evratix.Pic.Screen.Display.ExtendedFunctionsStrings",
                    AssignerRegularity.LowLatency, 1);
            extendedFunctionsStringsCtrl.DisplayIfValidChanged += (_, e) =>
                UpdateReadOnlyStringListFromStringListValueEventArgs(
                    "ExtendedFunctionsStrings", e, DefaultInfo.m_extendedFunctionStrings,
                    ref CurrentInfo.m_extendedFunctionStrings, ref UpdateInfo.m_extendedFunctionStrings
                );
            m_priroraDevice.AddControl(extendedFunctionsStringsCtrl);

            // This dimmer's brightness only sets the dimmed flag, true below a fraction of 1.0.
            // That flag selects the DIM LED palette unless the function is invalid.
            LedDrivenLedDimmer extendedFunctionsLedRingDimmerCtrl = new LedDrivenLedDimmer(
                "Evratix.Pic.Screen.ExtendedFunctionsLedRingDimmer", AssignerRegularity.LowLatency, 1, 0, 0.5
            );
            extendedFunctionsLedRingDimmerCtrl.BrightnessFractionChanged += ExtendedFunctionsOverallLedRingDimmerChanged;

            // Each nested LED knows its index and calls back into this display whenever its status
            // or brightness is set, so ring LED writes become LED-array updates.
            List<ILed> extendedFunctionLedRingLeds = new List<ILed>(ExtendedFunctionsNumLedRingLeds);
            for (int extendedFunctionLedRingLedIndex = 0;
                extendedFunctionLedRingLedIndex < ExtendedFunctionsNumLedRingLeds;
                extendedFunctionLedRingLedIndex++)
            {
                extendedFunctionLedRingLeds.Add(
                    new ExtendedFunctionLedRingLed(extendedFunctionLedRingLedIndex, this)
                );
            }

            // The ring display drives the eleven LED objects using the four brightness steps. The
            // same steps are used later to cut percentages down to LED-array levels.
            LedRingDisplay extendedFunctionsLedRingDisplay = new LedRingDisplay(extendedFunctionLedRingLeds,
                s_ledRingLedBrightnessPercentages);

            #region extended functions units and value

            // This dimmer controls the LED-array slot at index 11 rather than the ring LEDs.
            LedDrivenLedDimmer extendedFunctionsUnitsLedDimmerCtrl = new LedDrivenLedDimmer(
                "Evratix.Pic.Screen.ExtendedFunctionsUnitsAndValueDimmer",
                AssignerRegularity.LowLatency, 1, 0, 0.5
            );
            extendedFunctionsUnitsLedDimmerCtrl.BrightnessFractionChanged +=
                ExtendedFunctionsUnitsAndValueDimmerChanged;

            // The displayer raises args from which units and value strings are built, or null when
            // there is nothing to show.
            CyrefenControlLegendOrValueDisplayer extendedFunctionsUnitsAndValueDisplayer =
                new CyrefenControlLegendOrValueDisplayer();

            extendedFunctionsUnitsAndValueDisplayer.DisplayIfValidChanged +=
                ExtendedFunctionsUnitsAndValueChanged;

            // One position control carries both the LED ring display and the units/value
            // displayer, so the ring and the text follow the same assigned control.
            DisplayPositionAssignerControl extendedFunctionsDisplayPosition =
                new DisplayPositionAssignerControl(
                    "Evratix.Pic.Screen.ExtendedFunctionsPositionControl",
                    AssignerRegularity.LowLatency, 1, 0,
                    new List<IDisplayer>
                    {
                        extendedFunctionsLedRingDisplay,
                    },
                    new List<IDisplaysLegendOrValue>
                    {
                        extendedFunctionsUnitsAndValueDisplayer
                    }
                );
            m_priroraDevice.AddControl(extendedFunctionsDisplayPosition);

            #endregion extended functions units and value
        }

        #endregion constructors

        #region Overrides 

        /// <summary>
        /// Consumes one batch of pending changes. latestValues persists between calls and is
        /// changed here so partial updates can be combined with earlier state. The layout message
        /// is queued before the top string and comp-menu strings, so those strings follow the new
        /// layout. Any other field is passed straight to its send method.
        /// </summary>
        protected override void DoDisplayUpdate(PluginTileDisplayUpdateInfo updateInfo,
            PluginTileDisplayLatestValues latestValues)
        {
            // handle test mode updates first, return after these updates to avoid normal processing and sending to 
            // meter display.
            if (latestValues.TestModeActive)
            {
                // Draws a one-pixel frame in the back-switch colour. On a 128x64 screen the four
                // boxes are the top row, the left column, the bottom row starting at y 63, and the
                // right column starting at x 127.
                if (updateInfo.m_backSwitch.HasValue)
                {
                    LedColourType newSwitchColour = updateInfo.m_backSwitch.Value;

                    // Screen dimensions are cast to byte for DrawBox coordinates.
                    byte metreHeight = (byte) m_quanoVia.Height;
                    byte metreWidth = (byte) m_quanoVia.Width;

                    m_quanoVia.DrawBox(0, 0, metreWidth, 1, newSwitchColour, "testBorderTop");
                    m_quanoVia.DrawBox(0, 0, 1, metreHeight, newSwitchColour, "testBorderLeft");
                    m_quanoVia.DrawBox(0, (byte) (metreHeight - 1), metreWidth, 1, newSwitchColour, "testBorderBottom");
                    m_quanoVia.DrawBox((byte) (metreWidth - 1), 0, 1, metreHeight, newSwitchColour, "testBorderRight");
                }

                // Fills the area inside that frame, inset by one pixel on each side. On a 128x64
                // screen this is a 126x62 box at (1,1).
                if (updateInfo.m_confirmSwitch.HasValue)
                {
                    LedColourType newSwitchColour = updateInfo.m_confirmSwitch.Value;
                    ushort metreHeight = m_quanoVia.Height;
                    ushort metreWidth = m_quanoVia.Width;
                    m_quanoVia.DrawBox(1, 1, (byte) (metreWidth - 2), (byte) (metreHeight - 2), newSwitchColour,
                        "testConfirmSwitch");
                }

                // Returning here skips every non-test field in this batch, so none of those values
                // is sent while test mode is active.
                return;
            }

            // These flags collect reasons to resend layout, the top string and the comp-menu
            // strings, so each is sent at most once per call.
            bool updatedGraphicsLayoutMode = false;
            bool fullyUpdateTopString = false;
            bool fullyUpdateCompMenuStrings = false;

            #region graphics layout mode

            if (updateInfo.m_graphicsMode.HasValue)
            {
                latestValues.GraphicsMode = updateInfo.m_graphicsMode.Value;
                updatedGraphicsLayoutMode = true;
            }

            if (updateInfo.m_screenSaverActive.HasValue)
            {
                latestValues.ScreenSaverActive = updateInfo.m_screenSaverActive.Value;
                updatedGraphicsLayoutMode = true;
            }

            if (updateInfo.m_chanStripSelectActive.HasValue)
            {
                latestValues.ChanStripSelectActive = updateInfo.m_chanStripSelectActive.Value;
                updatedGraphicsLayoutMode = true;
            }

            if (updateInfo.m_busCompSelectActive.HasValue)
            {
                latestValues.BusCompSelectActive = updateInfo.m_busCompSelectActive.Value;
                updatedGraphicsLayoutMode = true;
            }

            // Layout reacts only when the channel value switches between blank and non-blank, with
            // whitespace counted as blank. For example, "" to "-3dB" resends layout, while "-3dB"
            // to "-6dB" does not.
            if (updateInfo.m_chanValueString != null &&
                string.IsNullOrWhiteSpace(updateInfo.m_chanValueString) != latestValues.ChanValueStringEmpty)
            {
                latestValues.ChanValueStringEmpty = string.IsNullOrWhiteSpace(updateInfo.m_chanValueString);
                updatedGraphicsLayoutMode = true;
            }

            // set layout mode if we have received updates that could affect the layout
            if (updatedGraphicsLayoutMode)
            {
                // The layout message carries mode and data byte together, so it is always built
                // from the full stored state rather than only from the changed fields.
                SendLayoutMode(
                    latestValues.GraphicsMode, latestValues.ScreenSaverActive, latestValues.ChanStripSelectActive,
                    latestValues.BusCompSelectActive, latestValues.ChanValueStringEmpty,
                    out string newTopStringOverride, out bool modeDisplayingCompMenuStrings
                );

                // A null override means no override. When an override clears back to null, this
                // comparison triggers a resend of the stored TopString.
                if (newTopStringOverride != latestValues.TopStringOverride)
                {
                    latestValues.TopStringOverride = newTopStringOverride;
                    fullyUpdateTopString = true;
                }

                // Any layout resend in a mode that shows comp-menu strings also resends them, even
                // if unchanged, so the strings match the new layout.
                if (modeDisplayingCompMenuStrings)
                {
                    fullyUpdateCompMenuStrings = true;
                }
            }

            #endregion graphics layout mode

            #region Top String

            // The top string is always stored, so it is ready once an override clears. It is only
            // sent now if no override is hiding it.
            if (updateInfo.m_topStringValue != null)
            {
                latestValues.TopString = updateInfo.m_topStringValue;
                if (latestValues.TopStringOverride == null)
                {
                    fullyUpdateTopString = true;
                }
            }

            if (fullyUpdateTopString)
            {
                // pass top string
                SendGraphicsTopString(latestValues.TopStringOverride ?? latestValues.TopString);
            }

            #endregion Top String

            #region Comp Menu Strings

            // store strings for channel strip view comp menu strings, to be switched between chan and bus menu strings 
            // upon signal from meter
            // this will be ignored for preset mode strings
            if (updateInfo.m_compMenuStrings != null)
            {
                latestValues.CompMenuStrings = updateInfo.m_compMenuStrings;

                if (latestValues.GraphicsMode == NcUc1GraphicsMode.CHANNEL_TYPE_MENU_ESC)
                {
                    fullyUpdateCompMenuStrings = true;
                }
            }

            // store strings for preset view comp menu strings
            if (updateInfo.m_presetMenuStrings != null)
            {
                latestValues.PresetMenuStrings = updateInfo.m_presetMenuStrings;

                if (latestValues.GraphicsMode == NcUc1GraphicsMode.PRESET_PAGE)
                {
                    fullyUpdateCompMenuStrings = true;
                }
            }

            if (updateInfo.m_extendedFunctionStrings != null)
            {
                latestValues.ExtendedFunctionsStrings = updateInfo.m_extendedFunctionStrings;

                if (latestValues.GraphicsMode == NcUc1GraphicsMode.EXTENDED_FUNCTIONS_MODE)
                {
                    fullyUpdateCompMenuStrings = true;
                }
            }

            if (fullyUpdateCompMenuStrings)
            {
                // Preset mode sends an empty first slot followed by the two preset strings.
                // Extended-functions mode sends its own list. Any other mode, including layouts
                // that do not show comp strings, falls back to CompMenuStrings. The list chosen
                // must hold exactly three entries for the send assert.
                IReadOnlyList<string> stringsToSend = latestValues.GraphicsMode == NcUc1GraphicsMode.PRESET_PAGE
                    ? new[]
                    {
                        string.Empty, latestValues.PresetMenuStrings[0], latestValues.PresetMenuStrings[1]
                    }
                    : latestValues.GraphicsMode == NcUc1GraphicsMode.EXTENDED_FUNCTIONS_MODE
                        ? latestValues.ExtendedFunctionsStrings
                        : latestValues.CompMenuStrings;

                SendGraphicsCompMenuStrings(stringsToSend);
            }

            #endregion Comp Menu Strings

            #region simple update pass throughs

            // These fields go straight to the screen with no extra state. Callbacks have already
            // dropped values equal to CurrentInfo.
            if (updateInfo.m_chanMenuStrings != null)
            {
                SendGraphicsChanMenuStrings(updateInfo.m_chanMenuStrings);
            }

            if (updateInfo.m_chanValueString != null)
            {
                SendGraphicsChanValue(updateInfo.m_chanValueString);
            }

            if (updateInfo.m_compValueString != null)
            {
                SendGraphicsCompValue(updateInfo.m_compValueString);
            }

            if (updateInfo.m_fullMenuStrings != null)
            {
                SendGraphicsFullMenuStrings(updateInfo.m_fullMenuStrings);
            }

            if (updateInfo.m_returnString != null)
            {
                SendGraphicsReturnString(updateInfo.m_returnString);
            }

            if (updateInfo.m_scrollbarPercentage.HasValue)
            {
                SendScrollPosition(updateInfo.m_scrollbarPercentage.Value);
            }

            if (updateInfo.m_confirmFlag.HasValue)
            {
                SendConfirmFlag(updateInfo.m_confirmFlag.Value);
            }

            // The routing enum is converted to the screen's routing order, and an
            // external-sidechain flag is returned separately. SendRoutingOrder merges that flag
            // into the same byte.
            if (updateInfo.m_routingOrder.HasValue)
            {
                NcUc1GraphicsRoutingOrder newRoutingMode =
                    NcUc1GraphicsRoutingOrderHelpers.ToNcUc1GraphicsRoutingOrder
                    (
                        updateInfo.m_routingOrder.Value, out bool externalSidechain
                    );
                SendRoutingOrder(newRoutingMode, externalSidechain);
            }

            bool transportKeyStateUpdated = false;

            if (updateInfo.m_transportStopActive.HasValue)
            {
                latestValues.TransportStopActive = updateInfo.m_transportStopActive.Value;
                transportKeyStateUpdated = true;
            }

            if (updateInfo.m_transportPlayActive.HasValue)
            {
                latestValues.TransportPlayActive = updateInfo.m_transportPlayActive.Value;
                transportKeyStateUpdated = true;
            }

            if (transportKeyStateUpdated)
            {
                SendTransportKeys(latestValues.TransportStopActive, latestValues.TransportPlayActive);
            }

            if (updateInfo.m_chanTypeString != null)
            {
                SendGraphicsChannelTypeString(updateInfo.m_chanTypeString);
            }

            if (updateInfo.m_topBgColour.HasValue)
            {
                SendTopBgColours(updateInfo.m_topBgColour.Value);
            }

            if (updateInfo.m_extendedFunctionsValueString != null)
            {
                SendGraphicsExtendedFunctionsValueString(updateInfo.m_extendedFunctionsValueString);
            }

            if (updateInfo.m_extendedFunctionsUnitsString != null)
            {
                SendGraphicsExtendedFunctionsUnitsString(updateInfo.m_extendedFunctionsUnitsString);
            }

            // Palette priority is OFF if the function is invalid, DIM if it is dimmed, and ON
            // otherwise. For example, dimmed together with invalid gives OFF. Both stored flags
            // are used, so a change to either re-evaluates the palette.
            if (updateInfo.m_extendedFunctionInvalid.HasValue || updateInfo.m_extendedFunctionDimmed.HasValue)
            {
                if (updateInfo.m_extendedFunctionInvalid.HasValue)
                {
                    latestValues.ExtendedFunctionInvalid = updateInfo.m_extendedFunctionInvalid.Value;
                }

                if (updateInfo.m_extendedFunctionDimmed.HasValue)
                {
                    latestValues.ExtendedFunctionDimmed = updateInfo.m_extendedFunctionDimmed.Value;
                }

                NcUc1ExtendedFunctionsLedPalette ledPalette = NcUc1ExtendedFunctionsLedPalette.ON;
                if (latestValues.ExtendedFunctionDimmed)
                {
                    ledPalette = NcUc1ExtendedFunctionsLedPalette.DIM;
                }

                if (latestValues.ExtendedFunctionInvalid)
                {
                    ledPalette = NcUc1ExtendedFunctionsLedPalette.OFF;
                }

                SendGraphicsExtendedFunctionsLedPalette(ledPalette);
            }

            // The list holds one brightness per LED-array slot and is packed into three bytes by
            // the send method.
            if (updateInfo.m_extendedFunctionLedArrayBrightnesses != null)
            {
                SendGraphicsExtendedFunctionsLedArrayBrightnesses(updateInfo.m_extendedFunctionLedArrayBrightnesses);
            }

            #endregion simple update pass throughs
        }

        #endregion Overrides

        #region Assigner callbacks

        /// <summary>
        /// Null args fall back to the default mode. Args of any other type are traced and dropped
        /// without calling Update. The new mode is written to CurrentInfo and UpdateInfo only if it
        /// differs, but Update is still called afterwards either way.
        /// </summary>
        private void GraphicsModeCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // to maintain library safety
            NcUc1GraphicsMode newGraphicsMode;
            if (e == null)
            {
                newGraphicsMode = DefaultInfo.m_graphicsMode.Value;
            }
            else if (e is EnumValueEventArgs<NcUc1GraphicsMode> enumValueEventArgs)
            {
                newGraphicsMode = enumValueEventArgs.EnumValue;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"LayoutMode Received unexpected args {e}. Expected {nameof(NcUc1GraphicsMode)} args");
                return;
            }

            // The compare and the two writes share the lock used by every callback, so another
            // callback cannot interleave between them.
            lock (CurrentAndUpdateInfoLock)
            {
                if (newGraphicsMode != CurrentInfo.m_graphicsMode)
                {
                    CurrentInfo.m_graphicsMode = newGraphicsMode;
                    UpdateInfo.m_graphicsMode = CurrentInfo.m_graphicsMode;
                }
            }

            Update();
        }

        /// <summary>
        /// Called when the RoutingOrder control is changed. Assigns the control to the
        /// current and update info if value change detected.
        /// </summary>
        /// <param name="sender">the sender of this callback.</param>
        /// <param name="e">the event data. Expected instance of <see cref="EnumValueEventArgs{T}"/> for
        /// <see cref="ChannelStripRoutingType" />.</param>
        private void RoutingOrderCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // to maintain library safety
            ChannelStripRoutingType newRoutingOrder;
            if (e == null)
            {
                newRoutingOrder = DefaultInfo.m_routingOrder.Value;
            }
            else if (e is EnumValueEventArgs<ChannelStripRoutingType> enumValueEventArgs)
            {
                newRoutingOrder = enumValueEventArgs.EnumValue;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"RoutingOrderCtrl Received unexpected args {e}. Expected {nameof(ChannelStripRoutingType)} args");
                return;
            }

            // Routing changes are stored only if different. UpdateInfo then carries the value
            // until DoDisplayUpdate converts and sends it.
            lock (CurrentAndUpdateInfoLock)
            {
                if (newRoutingOrder != CurrentInfo.m_routingOrder)
                {
                    CurrentInfo.m_routingOrder = newRoutingOrder;
                    UpdateInfo.m_routingOrder = CurrentInfo.m_routingOrder;
                }
            }

            Update();
        }

        /// <summary>
        /// Updates a string from a nullable <see cref="TextValueEventArgs" />.
        /// If the event <paramref name="args" /> are null, defaults to the <paramref name="defaultString" />.
        /// If the event <paramref name="args" /> are not null and is not type <see cref="TextValueEventArgs" />,
        /// trace warning and return early. 
        /// If new string value is different to old string value, assign to current info and update info.
        /// </summary>
        /// <param name="loggingIdentifier">the identifier used in trace messages.</param>
        /// <param name="args">the potentially null <see cref="TextValueEventArgs" />.</param>
        /// <param name="defaultString">the default string for the updater.</param>
        /// <param name="currentString">the current string to be updated and assigned.</param>
        /// <param name="updateString">the current update string to be updated and assigned.</param>
        private void UpdateStringFromTextArgs(string loggingIdentifier, ValueEventArgs args, string defaultString,
            ref string currentString, ref string updateString)
        {
            string newString;
            if (args == null)
            {
                newString = defaultString;
            }
            else if (args is TextValueEventArgs textValueEventArgs)
            {
                // A text event with no text becomes an empty string. This clears the display
                // field, because a null in UpdateInfo would mean no change.
                newString = textValueEventArgs.TxtValue ?? string.Empty;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"UpdateStringFromTextArgs Received unexpected args {args} for {loggingIdentifier}. Expected text args");
                return;
            }

            lock (CurrentAndUpdateInfoLock)
            {
                if (newString != currentString)
                {
                    currentString = newString;
                    updateString = currentString;
                }
            }

            // This trace is written whether or not the value changed, and Update is called in both
            // cases.
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "UpdateStringFromTextArgs for {0} updated to {1}.",
                loggingIdentifier, newString);

            Update();
        }

        #endregion Assigner callbacks

        #region display function callbacks

        /// <summary>
        /// The dimmer fraction is scaled to a percentage so it can go through the same quantizer as
        /// the ring LEDs. For example, 0.5 becomes 50, which is LO_DIM for slot 11.
        /// </summary>
        private void ExtendedFunctionsUnitsAndValueDimmerChanged(object sender, EventArgs e)
        {
            if (sender is ILedDimmer ledDimmer)
            {
                UpdateExtendedFunctionsLedFromPercentage(ExtendedFunctionsLedArrayTextLedIndex,
                    ledDimmer.BrightnessFraction * 100);
            }

            Update();
        }

        /// <summary>
        /// Only full brightness counts as not dimmed: a fraction of 0.99 sets the dimmed flag,
        /// while 1.0 clears it. Senders that are not dimmers still lead to an Update call.
        /// </summary>
        private void ExtendedFunctionsOverallLedRingDimmerChanged(object sender, EventArgs e)
        {
            if (sender is ILedDimmer ledDimmer)
            {
                bool newExtendedFunctionDimmed = ledDimmer.BrightnessFraction < 1.0;

                lock (CurrentAndUpdateInfoLock)
                {
                    if (newExtendedFunctionDimmed != CurrentInfo.m_extendedFunctionDimmed)
                    {
                        CurrentInfo.m_extendedFunctionDimmed = newExtendedFunctionDimmed;
                        UpdateInfo.m_extendedFunctionDimmed = CurrentInfo.m_extendedFunctionDimmed;
                    }
                }
            }

            Update();
        }

        /// <summary>
        /// An LED whose status is Off is reported as 0 percent, which maps to OFF whatever
        /// brightness was last stored on it.
        /// </summary>
        private void ExtendedFunctionsLedRingLedChanged(ExtendedFunctionLedRingLed led)
        {
            UpdateExtendedFunctionsLedFromPercentage(led.LedIndex,
                led.LedStatus == LedStatus.Off ? 0 : led.MainBrightnessPercentage);
        }

        /// <summary>
        /// Cuts a percentage down to one of four levels and stores it in slot ledIndex, which runs
        /// 0–10 for the ring and 11 for the text. Writing into a fresh copy of the list leaves the
        /// list previously handed to UpdateInfo untouched. The new list then becomes both the
        /// current and the pending value.
        /// </summary>
        private void UpdateExtendedFunctionsLedFromPercentage(int ledIndex, double percentageBrightness)
        {
            NcUc1ExtendedFunctionsLedArrayLedBrightness newBrightness =
                percentageBrightness < s_ledRingLedBrightnessPercentages[1]
                    ? NcUc1ExtendedFunctionsLedArrayLedBrightness.OFF
                    : percentageBrightness < s_ledRingLedBrightnessPercentages[2]
                        ? NcUc1ExtendedFunctionsLedArrayLedBrightness.LO_DIM
                        : percentageBrightness < s_ledRingLedBrightnessPercentages[3]
                            ? NcUc1ExtendedFunctionsLedArrayLedBrightness.HI_DIM
                            : NcUc1ExtendedFunctionsLedArrayLedBrightness.ON;

            lock (CurrentAndUpdateInfoLock)
            {
                if (newBrightness != CurrentInfo.m_extendedFunctionLedArrayBrightnesses[ledIndex])
                {
                    List<NcUc1ExtendedFunctionsLedArrayLedBrightness> currentExtendedFunctionsArrayBrightnesses =
                        new List<NcUc1ExtendedFunctionsLedArrayLedBrightness>(CurrentInfo
                            .m_extendedFunctionLedArrayBrightnesses);

                    currentExtendedFunctionsArrayBrightnesses[ledIndex] = newBrightness;
                    CurrentInfo.m_extendedFunctionLedArrayBrightnesses = currentExtendedFunctionsArrayBrightnesses;
                    UpdateInfo.m_extendedFunctionLedArrayBrightnesses =
                        CurrentInfo.m_extendedFunctionLedArrayBrightnesses;
                }
            }

            Update();
        }

        /// <summary>
        /// Turns the displayer's args into units text, value text and an invalid flag. Null args
        /// mean nothing is assigned, which gives empty units, "N/A" and invalid. Otherwise the
        /// value is built with ExtendedFunctionsValueStringMaxLength as its length limit. Each of
        /// the three results is stored only when it differs from CurrentInfo.
        /// </summary>
        private void ExtendedFunctionsUnitsAndValueChanged(object sender,
            CyrefenControlLegendOrValueDisplayer.DisplayInfoEventArgs e)
        {
            string newUnits;
            string newValue;
            bool newInvalid;

            if (e == null)
            {
                newUnits = string.Empty;
                newValue = ExtendedFunctionsOutputInvalidValueString;
                newInvalid = true;
            }
            else
            {
                ValueDisplayText extendedFunctionDisplayText
                    = e.ValueDisplayStringGenerator.BuildValueDisplayString(e.ValueEventArgs, e.PrepareEventArgs,
                        8,
                        ExtendedFunctionsValueStringMaxLength, false);

                newUnits = extendedFunctionDisplayText.Units;
                newValue = extendedFunctionDisplayText.Value;
                newInvalid = false;
            }

            lock (CurrentAndUpdateInfoLock)
            {
                if (newUnits != CurrentInfo.m_extendedFunctionsUnitsString)
                {
                    // Null strings from the generator are stored as empty strings, because a null
                    // in UpdateInfo would be read as no change.
                    CurrentInfo.m_extendedFunctionsUnitsString = newUnits ?? string.Empty;
                    UpdateInfo.m_extendedFunctionsUnitsString = CurrentInfo.m_extendedFunctionsUnitsString;
                }

                if (newValue != CurrentInfo.m_extendedFunctionsValueString)
                {
                    CurrentInfo.m_extendedFunctionsValueString = newValue ?? string.Empty;
                    UpdateInfo.m_extendedFunctionsValueString = CurrentInfo.m_extendedFunctionsValueString;
                }

                // The invalid flag feeds the palette choice in DoDisplayUpdate, where invalid
                // forces the OFF palette.
                if (newInvalid != CurrentInfo.m_extendedFunctionInvalid)
                {
                    CurrentInfo.m_extendedFunctionInvalid = newInvalid;
                    UpdateInfo.m_extendedFunctionInvalid = CurrentInfo.m_extendedFunctionInvalid;
                }
            }

            Update();
        }

        #endregion Display function callbacks

        #region Sender / Serial Sending Methods

        /// <summary>
        /// Send over the graphics layout mode update. 
        /// </summary>
        /// <param name="graphicsMode">graphics mode to be displayed</param>
        /// <param name="screenSaverActive">flag to show that the screensaver should be displayed</param>
        /// <param name="chanStripSelectActive">if true, shows the strip select menu graphic</param>
        /// <param name="busCompSelectActive">if true, show bus comp select gfx and strings</param>
        /// <param name="chanValueStringEmpty">flag to show that the chan value string is empty and the GfxCtrl mode should be swapped to zero.</param>
        /// <param name="topStringOverride">returns the new topStringOverride if any.</param>
        /// <param name="modeDisplayingCompMenuStrings">returns true if this function is displaying the comp menu strings (channel strip or bus comp or preset or extended functions).</param>
        private void SendLayoutMode(NcUc1GraphicsMode graphicsMode, bool screenSaverActive,
            bool chanStripSelectActive, bool busCompSelectActive, bool chanValueStringEmpty,
            out string topStringOverride, out bool modeDisplayingCompMenuStrings)
        {
            topStringOverride = null;

            NcUc1GraphicsLayoutMode gfxLayoutMode;
            byte graphicsData;

            // The screen saver takes priority over every graphics mode and always sends data byte
            // 255.
            if (screenSaverActive)
            {
                gfxLayoutMode = NcUc1GraphicsLayoutMode.ScreenSaver;
                graphicsData = 255;
            }
            else
            {
                // processing for all other graphics modes
                switch (graphicsMode)
                {
                    case NcUc1GraphicsMode.STATUS_PAGE:
                    case NcUc1GraphicsMode.NoFunction:
                        gfxLayoutMode = NcUc1GraphicsLayoutMode.Intro;
                        graphicsData = 0;
                        break;

                    // If both select flags are set, channel select wins, giving data 1 and the
                    // "SELECT CHANNEL" override. Otherwise bus comp select gives data 2 and its
                    // override. With neither flag set, there is no override and the data byte is
                    // 0.
                    case NcUc1GraphicsMode.CHANNEL_TYPE_MENU_ESC:
                        gfxLayoutMode = NcUc1GraphicsLayoutMode.Main;

                        if (chanStripSelectActive)
                        {
                            graphicsData = 1;
                            topStringOverride = "SELECT CHANNEL";
                        }
                        else if (busCompSelectActive)
                        {
                            graphicsData = 2;
                            topStringOverride = "SELECT BUS COMP";
                        }
                        else
                        {
                            graphicsData = 0;
                        }

                        break;

                    // Transport mode only reacts to channel select; the bus comp flag is ignored
                    // here.
                    case NcUc1GraphicsMode.TRANSPORT_MODE:
                        gfxLayoutMode = NcUc1GraphicsLayoutMode.TransportMode;
                        if (chanStripSelectActive)
                        {
                            graphicsData = 1;
                            topStringOverride = "SELECT CHANNEL";
                        }
                        else
                        {
                            graphicsData = 0;
                        }

                        break;

                    case NcUc1GraphicsMode.PRESET_PAGE:
                        gfxLayoutMode = NcUc1GraphicsLayoutMode.PresetMode;
                        // preset page mode has no associated graphics mode
                        graphicsData = 0;
                        break;

                    case NcUc1GraphicsMode.FULL_MENU:
                        gfxLayoutMode = NcUc1GraphicsLayoutMode.FullMenu;
                        // full menu mode has no associated graphics modes
                        graphicsData = 0;
                        break;

                    // With a blank channel value the data byte is 0, otherwise 1.
                    // Extended-functions mode below uses 0 or 2 under the same rule.
                    case NcUc1GraphicsMode.ROUTING_ORDER_ESC:
                        gfxLayoutMode = NcUc1GraphicsLayoutMode.Routing;
                        // Swaps to the select channel if in this mode.
                        graphicsData = chanValueStringEmpty ? (byte) 0 : (byte) 1;
                        break;

                    case NcUc1GraphicsMode.EXTENDED_FUNCTIONS_MODE:
                        gfxLayoutMode = NcUc1GraphicsLayoutMode.ExtendedFunctionsMode;
                        graphicsData = chanValueStringEmpty ? (byte) 0 : (byte) 2;
                        break;

                    // An unrecognised mode asserts, then still sends the Intro layout so the
                    // screen receives a defined state.
                    default:
                        gfxLayoutMode = NcUc1GraphicsLayoutMode.Intro;
                        graphicsData = 0;
                        PriroraAssert.Fail("Unknown NcUc1GraphicsMode");
                        break;
                }
            }

            // Main, PresetMode and ExtendedFunctionsMode are the only layouts that show comp-menu
            // strings. Intro, TransportMode, FullMenu, Routing and ScreenSaver return false.
            modeDisplayingCompMenuStrings = gfxLayoutMode == NcUc1GraphicsLayoutMode.Main ||
                                            gfxLayoutMode == NcUc1GraphicsLayoutMode.PresetMode ||
                                            gfxLayoutMode == NcUc1GraphicsLayoutMode.ExtendedFunctionsMode;

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Updating Layout mode {0} {1}", gfxLayoutMode,
                graphicsData);

            // The message is three bytes after allocation: the layout-mode object id, the layout
            // mode and the data byte.
            TxMessage updateGraphicsMessage = TxMessage.Allocate(102);
            updateGraphicsMessage.AddByte((byte) NcUc1GraphicsObject.GOBJ_LAYOUT_MODE);
            updateGraphicsMessage.AddByte((byte) gfxLayoutMode);
            updateGraphicsMessage.AddByte(graphicsData);
            updateGraphicsMessage.End();
            // The queue key includes the layout mode, so messages for different layouts get
            // different keys.
            m_priroraDevice.QueueForSend($"{nameof(NcUc1GraphicsObject)}.{nameof(NcUc1GraphicsObject.GOBJ_LAYOUT_MODE)}{gfxLayoutMode}",
                updateGraphicsMessage);
        }

        private void SendGraphicsTopString(string text)
        {
            SendGraphicsObjectString(text, TopStringMaxLength, NcUc1GraphicsObject.GOBJ_TOP_STRING);
        }

        /// <summary>
        /// Fills the graphics channel menu strings.
        /// </summary>
        /// <param name="menuStrings"></param>
        private void SendGraphicsChanMenuStrings(IReadOnlyList<string> menuStrings)
        {
            SendGraphicsObjectStringList(menuStrings, ChanMenuNumStrings, ChanMenuDataStringMaxLength,
                NcUc1GraphicsObject.GOBJ_CHAN_MENU_DATA);
        }

        private void SendGraphicsChanValue(string text)
        {
            SendGraphicsObjectString(text, ChanCtrlValueStringMaxLength, NcUc1GraphicsObject.GOBJ_CHAN_CTRL_VAL);
        }

        private void SendGraphicsCompMenuStrings(IReadOnlyList<string> menuStrings)
        {
            SendGraphicsObjectStringList(menuStrings, CompMenuNumStrings, CompMenuDataStringMaxLength,
                NcUc1GraphicsObject.GOBJ_COMP_MENU_DATA);
        }

        private void SendGraphicsCompValue(string text)
        {
            SendGraphicsObjectString(text, CompCtrlValueStringMaxLength, NcUc1GraphicsObject.GOBJ_COMP_CTRL_VAL);
        }

        private void SendGraphicsFullMenuStrings(IReadOnlyList<string> menuStrings)
        {
            SendGraphicsObjectStringList(menuStrings, FullMenuNumStrings, FullMenuDataStringMaxLength,
                NcUc1GraphicsObject.GOBJ_FULL_MENU_DATA);
        }

        private void SendGraphicsReturnString(string text)
        {
            SendGraphicsObjectString(text, ReturnStringMaxLength, NcUc1GraphicsObject.GOBJ_RTN_STRING);
        }

        private void SendScrollPosition(byte scrollPercentage)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Sending scroll percentage {0}", scrollPercentage);

            // The scroll message is the object id followed by a single percentage byte, taken from
            // the byte produced through the scrollbar law.
            TxMessage updateScroll = TxMessage.Allocate(102);
            updateScroll.AddByte((byte) NcUc1GraphicsObject.GOBJ_SCROLLBAR_POS);
            updateScroll.AddByte(scrollPercentage);
            updateScroll.End();
            m_priroraDevice.QueueForSend($"{nameof(NcUc1GraphicsObject)}.{nameof(NcUc1GraphicsObject.GOBJ_SCROLLBAR_POS)}",
                updateScroll);
        }

        private void SendConfirmFlag(bool showConfirmFlag)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Sending confirm flag {0}", showConfirmFlag);

            TxMessage updateConfirm = TxMessage.Allocate(102);
            updateConfirm.AddByte((byte) NcUc1GraphicsObject.GOBJ_CONFIRM_FLAG);
            // A false flag sends the enum value for hiding the confirm flag rather than a zero
            // byte.
            updateConfirm.AddByte((byte) (showConfirmFlag
                ? NcUc1ConfirmFlag.ON_SHOW_CONFIRM_FLAG
                : NcUc1ConfirmFlag.OFF_CONFIRM_FLAG_USE_AS_EXT_GAIN_GAIN_PAD_TO_STRING));
            updateConfirm.End();
            m_priroraDevice.QueueForSend($"{nameof(NcUc1GraphicsObject)}.{nameof(NcUc1GraphicsObject.GOBJ_CONFIRM_FLAG)}",
                updateConfirm);
        }

        private void SendRoutingOrder(NcUc1GraphicsRoutingOrder routingMode, bool externalSidechain)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Sending routing order {0}", routingMode);

            // The routing order fills the byte. The external-sidechain flag is ORed into the same
            // byte, so both travel in one data byte.
            byte routingByte = (byte) routingMode;

            if (externalSidechain)
            {
                routingByte |= (byte) NcUc1ExtendedRoutingOrder.EXT_SIDECHAIN;
            }

            TxMessage updateRoutingOrder = TxMessage.Allocate(102);
            updateRoutingOrder.AddByte((byte) NcUc1GraphicsObject.GOBJ_ROUTING_ORDER);
            updateRoutingOrder.AddByte(routingByte);
            updateRoutingOrder.End();
            m_priroraDevice.QueueForSend(
                $"{nameof(NcUc1GraphicsObject)}.{nameof(NcUc1GraphicsObject.GOBJ_ROUTING_ORDER)}",
                updateRoutingOrder);
        }

        private void SendTransportKeys(bool stopKeyActive, bool playKeyActive)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "Sending transport key states stop: {0}, play: {1}", stopKeyActive, playKeyActive);

            TxMessage updateKeyStates = TxMessage.Allocate(102);
            updateKeyStates.AddByte((byte) NcUc1GraphicsObject.GOBJ_TRSPT_KEY_STATE);

            // The mask starts empty, so with neither key active a zero byte is sent. Each active
            // key ORs in its own flag.
            NcUc1TransportKeyState keyMask = 0;

            if (stopKeyActive)
            {
                keyMask |= NcUc1TransportKeyState.STOP;
            }

            if (playKeyActive)
            {
                keyMask |= NcUc1TransportKeyState.PLAY;
            }

            updateKeyStates.AddByte((byte) keyMask);
            updateKeyStates.End();
            m_priroraDevice.QueueForSend($"{nameof(NcUc1GraphicsObject)}.{nameof(NcUc1GraphicsObject.GOBJ_TRSPT_KEY_STATE)}",
                updateKeyStates);
        }

        private void SendGraphicsChannelTypeString(string channelTypeString)
        {
            SendGraphicsObjectString(channelTypeString, ChannelTypeStringMaxLength,
                NcUc1GraphicsObject.GOBJ_CHAN_TYPE_STR);
        }

        private void SendGraphicsExtendedFunctionsValueString(string text)
        {
            SendGraphicsObjectString(text, ExtendedFunctionsValueStringMaxLength,
                NcUc1GraphicsObject.GOBJ_EXTF_LVL_STR);
        }

        private void SendGraphicsExtendedFunctionsUnitsString(string text)
        {
            SendGraphicsObjectString(text, ExtendedFunctionsUnitsStringMaxLength,
                NcUc1GraphicsObject.GOBJ_EXTF_UNITS_STR);
        }

        private void SendGraphicsExtendedFunctionsLedPalette(NcUc1ExtendedFunctionsLedPalette palette)
        {
            TxMessage txMessage = TxMessage.Allocate(102);
            txMessage.AddByte((byte) NcUc1GraphicsObject.GOBJ_EXTF_LED_PALETTE);
            txMessage.AddByte((byte) palette);
            txMessage.End();
            m_priroraDevice.QueueForSend(
                $"{nameof(NcUc1GraphicsObject)}.{nameof(NcUc1GraphicsObject.GOBJ_EXTF_LED_PALETTE)}", txMessage);
        }

        /// <summary>
        /// Packs twelve brightness levels into three bytes, four per byte, with the lowest index in
        /// the lowest two bits. For example, entry 5 lands in bits 2–3 of the second byte and entry
        /// 11 in bits 6–7 of the third. The list must hold at least twelve entries.
        /// </summary>
        private void SendGraphicsExtendedFunctionsLedArrayBrightnesses(
            IReadOnlyList<NcUc1ExtendedFunctionsLedArrayLedBrightness> updateInfoExtendedFunctionLedArrayBrightnesses)
        {
            // The switch is checked first so the list is only formatted into text when verbose
            // tracing is on.
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Sending LED brightnesses [{0}]",
                    updateInfoExtendedFunctionLedArrayBrightnesses.AsString());
            }

            TxMessage txMessage = TxMessage.Allocate(102);
            txMessage.AddByte((byte) NcUc1GraphicsObject.GOBJ_EXTF_LED_ARRAY);

            byte firstByte = 0;
            SetBrightnessInByte(ref firstByte, 0, updateInfoExtendedFunctionLedArrayBrightnesses[0]);
            SetBrightnessInByte(ref firstByte, 1, updateInfoExtendedFunctionLedArrayBrightnesses[1]);
            SetBrightnessInByte(ref firstByte, 2, updateInfoExtendedFunctionLedArrayBrightnesses[2]);
            SetBrightnessInByte(ref firstByte, 3, updateInfoExtendedFunctionLedArrayBrightnesses[3]);
            txMessage.AddByte(firstByte);

            byte secondByte = 0;
            SetBrightnessInByte(ref secondByte, 0, updateInfoExtendedFunctionLedArrayBrightnesses[4]);
            SetBrightnessInByte(ref secondByte, 1, updateInfoExtendedFunctionLedArrayBrightnesses[5]);
            SetBrightnessInByte(ref secondByte, 2, updateInfoExtendedFunctionLedArrayBrightnesses[6]);
            SetBrightnessInByte(ref secondByte, 3, updateInfoExtendedFunctionLedArrayBrightnesses[7]);
            txMessage.AddByte(secondByte);

            byte thirdByte = 0;
            SetBrightnessInByte(ref thirdByte, 0, updateInfoExtendedFunctionLedArrayBrightnesses[8]);
            SetBrightnessInByte(ref thirdByte, 1, updateInfoExtendedFunctionLedArrayBrightnesses[9]);
            SetBrightnessInByte(ref thirdByte, 2, updateInfoExtendedFunctionLedArrayBrightnesses[10]);
            SetBrightnessInByte(ref thirdByte, 3, updateInfoExtendedFunctionLedArrayBrightnesses[11]);
            txMessage.AddByte(thirdByte);

            txMessage.End();
            m_priroraDevice.QueueForSend(
                $"{nameof(NcUc1GraphicsObject)}.{nameof(NcUc1GraphicsObject.GOBJ_EXTF_LED_ARRAY)}", txMessage);
        }

        private void SendTopBgColours(LedColourType topBgColour)
        {
            // This trace call passes the message in place of an id and has no format arguments.
            s_trace.TraceEvent(TraceEventType.Verbose, "SendTopBgColours: Updating top background colours");

            TxMessage txMessage = TxMessage.Allocate(102);
            txMessage.AddByte((byte) NcUc1GraphicsObject.GOBJ_TOP_BG_COLOUR);

            txMessage.AddByte((byte) topBgColour);
            txMessage.End();

            // The queue key for this message is built from the class name and the object name, a
            // different format from the other send methods.
            m_priroraDevice.QueueForSend($"{nameof(PluginTileDisplay)} {nameof(NcUc1GraphicsObject.GOBJ_TOP_BG_COLOUR)}",
                txMessage);
        }

        /// <summary>
        /// Shifts a level left by two bits per position and ORs it in. Position 0 uses bits 0–1 and
        /// position 3 uses bits 6–7. The target bits must already be zero, and the level must fit
        /// in two bits, or it spills into the next slot.
        /// </summary>
        private void SetBrightnessInByte(ref byte brightnessByte, byte position,
            NcUc1ExtendedFunctionsLedArrayLedBrightness brightness)
        {
            byte newBrightnessByte = (byte) ((byte) brightness << (position * 2));
            brightnessByte |= newBrightnessByte;
        }

        /// <summary>
        /// Sends a variable-length string: the object id, then one byte per character. There is no
        /// padding and no terminator. Each char is cast to byte, so only the low eight bits of each
        /// UTF-16 code unit are kept.
        /// </summary>
        private void SendGraphicsObjectString(string text, int maxLength, NcUc1GraphicsObject graphicsObject)
        {
            PriroraAssert.Assert(text != null, "SendGraphicsObjectString text was null");

            if (text.Length > maxLength)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    $"{nameof(SendGraphicsObjectString)}: '{text}' contained too many characters");
                // Text longer than the limit is cut to maxLength characters; for example, a
                // 20-character top string is cut to 18.
                text = StringHelperFunctions.Truncate(text, maxLength);
            }

            TxMessage updateTopString = TxMessage.Allocate(102);

            updateTopString.AddByte((byte) graphicsObject);

            foreach (char c in text)
            {
                updateTopString.AddByte((byte) c);
            }

            updateTopString.End();

            m_priroraDevice.QueueForSend($"{nameof(NcUc1GraphicsObject)}.{graphicsObject}", updateTopString);
        }

        /// <summary>
        /// Sends fixed-width fields: each entry becomes exactly maxTextLength bytes, so the screen
        /// can find each one by offset. Null entries are treated as empty. Short entries are padded
        /// with '\0', and long entries are cut by the inner loop without a warning. For example,
        /// "ABC" in a 12-byte field sends three letters followed by nine zero bytes.
        /// </summary>
        private void SendGraphicsObjectStringList(IReadOnlyList<string> textArray, int numStrings,
            int maxTextLength, NcUc1GraphicsObject graphicsObject)
        {
            PriroraAssert.Assert(textArray != null, "SendGraphicsObjectStringList textArray was null");

            PriroraAssert.Assert(textArray.Count == numStrings,
                "SendGraphicsObjectStringList unexpected number of strings");

            TxMessage updateStrings = TxMessage.Allocate(102);
            updateStrings.AddByte((byte) graphicsObject);

            for (int stringIndex = 0; stringIndex < numStrings; stringIndex++)
            {
                string text = (textArray[stringIndex] ?? string.Empty).PadRight(maxTextLength, '\0');

                for (int i = 0; i < maxTextLength; i++)
                {
                    char c = text[i];
                    updateStrings.AddByte((byte) c);
                }
            }

            updateStrings.End();
            m_priroraDevice.QueueForSend($"{nameof(NcUc1GraphicsObject)}.{graphicsObject}", updateStrings);
        }

        #endregion Sender / Serial Sending Methods

        #region Nested types

        /// <summary>
        /// Adapter that lets the ring display drive one LED-array slot. Every status or brightness
        /// write calls back into the display straight away, even when the value is unchanged.
        /// MainColour is only stored and triggers no update.
        /// </summary>
        private class ExtendedFunctionLedRingLed : ILed
        {
            private LedStatus m_ledStatus;
            private double m_mainBrightnessPercentage;
            private readonly PluginTileDisplay m_display;

            public ExtendedFunctionLedRingLed(int index, PluginTileDisplay display)
            {
                LedIndex = index;
                m_display = display;
            }

            public int LedIndex { get; }

            public LedColourType MainColour { get; set; }

            public double MainBrightnessPercentage
            {
                get { return m_mainBrightnessPercentage; }
                set
                {
                    m_mainBrightnessPercentage = value;
                    // Setting status and brightness one after the other runs the quantizer and
                    // Update twice. The first call sees the old value of whichever property is set
                    // second.
                    m_display.ExtendedFunctionsLedRingLedChanged(this);
                }
            }

            public LedStatus LedStatus
            {
                get { return m_ledStatus; }
                set
                {
                    m_ledStatus = value;
                    m_display.ExtendedFunctionsLedRingLedChanged(this);
                }
            }
        }

        #endregion Nested types
    }
}
