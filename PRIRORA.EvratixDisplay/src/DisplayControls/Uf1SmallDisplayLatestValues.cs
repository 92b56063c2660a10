namespace PRIRORA.EvratixDisplay.DisplayControls
{
    using NetworkTypes;

    /// <summary>
    /// Latest values container class for the UF1 small display objects
    /// </summary>
    public class Uf1SmallDisplayLatestValues : QuanoViaControlUpdateThreadLatestValues
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Uf1SmallDisplayLatestValues"/> class.
        /// </summary>
        public Uf1SmallDisplayLatestValues()
        {
        }

        /// <summary>
        /// Gets or sets the Test Strip encoder colour
        /// </summary>
        public LedColourType TestStripEncoderColour { get; set; }

        /// <summary>
        /// Gets or sets the test strip fader colour
        /// </summary>
        public LedColourType TestStripFaderColour { get; set; }

        /// <summary>
        /// Gets or sets the test strip encoder value
        /// </summary>
        public double TestStripEncoderValue { get; set; }

        /// <summary>
        /// Gets or sets the test strip fader value
        /// </summary>
        public double TestStripFaderValue { get; set; }

        /// <summary>
        /// Gets or sets the display layer option
        /// </summary>
        public LayerOption ScreenLayerOption { get; set; } = LayerOption.All;

        /// <summary>
        /// Gets or sets the graphics top mode
        /// </summary>
        public NcGraphicsTopMode TopMode { get; set; }

        /// <summary>
        /// Gets or sets the HUI layout sub-mode
        /// </summary>
        public NcGraphicsHuiLayoutSubMode HuiLayoutSubMode { get; set; }

        /// <summary>
        /// Gets or sets the MCU layout sub-mode
        /// </summary>
        public NcGraphicsMcuLayoutSubMode McuLayoutSubMode { get; set; }

        /// <summary>
        /// Gets or sets the plugin layout sub-mode
        /// </summary>
        public NcGraphicsPluginLayoutSubMode PluginLayoutSubMode { get; set; }

        /// <summary>
        /// Gets or sets the daw disconnected flag
        /// </summary>
        public bool DawDisconnected { get; set; }

        /// <summary>
        /// Gets or sets the identify active flag
        /// </summary>
        public bool IdentifyActive { get; set; }

        /// <summary>
        /// Gets or sets the dim when mid zone highlight off flag
        /// </summary>
        public bool DimWhenMidZoneHighlightOff { get; set; }

        /// <summary>
        /// Gets or sets the pre / post flag
        /// </summary>
        public bool PrePost { get; set; }

        /// <summary>
        /// Gets or sets the top mute flag
        /// </summary>
        public bool TopMute { get; set; }

        /// <summary>
        /// Gets or sets the top string select flag
        /// </summary>
        public bool TopStrSel { get; set; }

        /// <summary>
        /// Gets or sets the mid zone highlighted flag
        /// </summary>
        public bool MidZoneHighlighted { get; set; }

        /// <summary>
        /// Gets or sets the record flag
        /// </summary>
        public bool Rec { get; set; }

        /// <summary>
        /// Gets or sets the top zone on flag
        /// </summary>
        public bool TopZoneOn { get; set; }

        /// <summary>
        /// Gets or sets the mid zone on flag
        /// </summary>
        public bool MidZoneOn { get; set; }

        /// <summary>
        /// Gets or sets the fader gain db label on flag
        /// </summary>
        public bool FaderGainDbLabelOn { get; set; }

        /// <summary>
        /// Gets or sets the track name db label on flag
        /// </summary>
        public bool TrackNameDbLabelOn { get; set; }

        /// <summary>
        /// Gets or sets the auto mode values
        /// </summary>
        public NcGraphicsAutoMode AutoModeValues { get; set; }

        /// <summary>
        /// Gets or sets the auto status values
        /// </summary>
        public NcGraphicsAutoStatus AutoStatusValues { get; set; }

        /// <summary>
        /// Gets or sets the low zone mode values
        /// </summary>
        public NucleusXGraphicsLowZoneMode LowZoneModes { get; set; }

        /// <summary>
        /// Gets or sets the bar display modes
        /// </summary>
        public BarValueDisplayMode BarDisplayModes { get; set; }

        /// <summary>
        /// Gets or sets the low bar values
        /// </summary>
        public ushort LowBarValues { get; set; }

        /// <summary>
        /// Gets or sets the signal meter values
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<byte> m_signalMeterValues = new byte[2];

        /// <summary>
        /// Gets or sets the signal meter peak values
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<byte> m_signalMeterPeakValues = new byte[2];

        /// <summary>
        /// Gets or sets the comp meter values
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<byte> CompMeterValues = new byte[1];

        /// <summary>
        /// Gets or sets the gate meter values
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<byte> GateMeterValues = new byte[1];

        /// <summary>
        /// Gets or sets the top string values
        /// </summary>
        public string TopStringValues { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the track name values
        /// </summary>
        public string TrackNameValues { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the fader gain string values
        /// </summary>
        public string FaderGainStringValues { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the low string values
        /// </summary>
        public string LowStringValues { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the channel slot string values
        /// </summary>
        public string ChanSlotStringValues { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the channel type string values
        /// </summary>
        public string ChanTypeStringValues { get; set; } = string.Empty;
    }
}
