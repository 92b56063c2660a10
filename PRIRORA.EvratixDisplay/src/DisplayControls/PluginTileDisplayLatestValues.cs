/*
 * Holds the latest plugin tile display values as plain settable properties on top of
 * QuanoViaControlUpdateThreadLatestValues. Strings default to empty, while the menu lists and
 * TopStringOverride stay null until assigned.
 */
namespace PRIRORA.EvratixDisplay.DisplayControls
{
    using PRIRORA.NetworkTypes.Enums;
    using System.Collections.Generic;

    public class PluginTileDisplayLatestValues : QuanoViaControlUpdateThreadLatestValues
    {
        public NcUc1GraphicsMode GraphicsMode { get; set; }

        public string TopString { get; set; } = string.Empty;

        public bool ChanStripSelectActive { get; set; }

        public bool BusCompSelectActive { get; set; }

        public IReadOnlyList<string>? CompMenuStrings { get; set; }

        public IReadOnlyList<string>? PresetMenuStrings { get; set; }

        public IReadOnlyList<string>? ExtendedFunctionsStrings { get; set; }

        public string? TopStringOverride { get; set; }

        public bool TransportStopActive { get; set; }

        public bool TransportPlayActive { get; set; }

        /// <summary>
        /// Starts true, matching the true that PluginTileDisplayUpdateInfo.Init puts in
        /// m_extendedFunctionInvalid.
        /// </summary>
        public bool ExtendedFunctionInvalid { get; set; } = true;

        public bool ExtendedFunctionDimmed { get; set; }

        /// <summary>
        /// Starts true before any assignment, unlike the other flags here, which start false.
        /// </summary>
        public bool ChanValueStringEmpty { get; set; } = true;
    }
}
