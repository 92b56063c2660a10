/*
 * Routes scroll-bar, peak-hold and dual-format input events from the display control into its
 * default, current and pending update records, and defines the latest-values holder used as the
 * control's second type argument. The scroll-bar pair works in two steps: the prepare handler
 * stores a law in a shared field, and the value handler then converts each incoming real value
 * through that law into a byte. The two enum handlers copy the value straight across. The holder
 * class keeps screen modes, test encoder readings, meter data and string arrays, each with a
 * default.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DeviceManagement.IO.RawMeter;
using System.Timers;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.NetworkTypes;
using PRIRORA.DisplayUtils;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using System.Linq.Expressions;
using PRIRORA.NetworkTypes.Enums.NucleusXGraphics;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public partial class Uf1LargeDisplay : QuanoViaControl<Uf1LargeDisplayUpdateInfo, Uf1LargeDisplayLatestValues>
    {
        /// <summary>
        /// Shared by the two scroll-bar handlers: the prepare handler writes it and each later
        /// value event reads it, so values convert through whatever law the last prepare stored.
        /// </summary>
        ILaw m_scrollBarLaw;
        private void HandleScrollbarPercentPrepared(object x, PrepareEventArgs e)
        {
            // The law is passed by reference so the helper can replace the stored instance; the
            // constant 100.0 goes to it alongside the prepare arguments.
            UpdateLawFromPrepareArgs(e, ref m_scrollBarLaw, 100.0);
        }

        private void HandleScrollbarPercentUpdated(object x, ValueEventArgs e)
        {
            // Converts the event's real value through the stored law into a byte, passing the
            // default plus the current and update fields by reference so the helper can write the
            // result into both records.
            UpdateByteFromLawRealArgs("ScrollPercentage", e, m_scrollBarLaw, this.DefaultInfo.m_scrollbarPercentage, ref this.CurrentInfo.m_scrollbarPercentage, ref this.UpdateInfo.m_scrollbarPercentage);
        }

        private void HandleAnalogueMetersPeakHoldEnumChanged(object sender, ValueEventArgs e)
        {
            // Just grab the value
            this.UpdateEnumFromEnumValueEventArgs("AnalogueMetersPeakHold",
                e,
                this.DefaultInfo.m_analogueMetersPeakHold,
                ref this.CurrentInfo.m_analogueMetersPeakHold,
                ref this.UpdateInfo.m_analogueMetersPeakHold);
        }

        /// <summary>
        /// Follows the peak-hold handler's pattern, but reads and writes the dual-format fields in
        /// all three records.
        /// </summary>
        private void HandleAnalogueMetersDualFormatEnumChanged(object sender, ValueEventArgs e)
        {
            // Just grab the value
            this.UpdateEnumFromEnumValueEventArgs("AnalogueMetersPeakHold",
                e,
                this.DefaultInfo.m_analogueMetersDualFormat,
                ref this.CurrentInfo.m_analogueMetersDualFormat,
                ref this.UpdateInfo.m_analogueMetersDualFormat);
        }
    }

    /// <summary>
    /// Holds the latest value for each display setting; arrays start at fixed lengths, so readers
    /// can index them before any update arrives.
    /// </summary>
    public class Uf1LargeDisplayLatestValues : QuanoViaControlUpdateThreadLatestValues
    {

        /// <summary>
        /// Sets the length of the timecode digit buffer at the end of the class, one byte per
        /// digit.
        /// </summary>
        private const int NumTimeCodeDigits = 10;

        public bool m_convertTopStringValuesToUpperCase;
        public double TestChannelEncoderValue { get; set; }

        public LedColourType TestChannelEncoderColour { get; set; }

        public double TestJogWheelEncoderValue { get; set; }

        public LedColourType TestJogWheelEncoderColour { get; set; }

        public double TestScreenEncoder1Value { get; set; }

        public LedColourType TestScreenEncoder1Colour { get; set; }

        public double TestScreenEncoder2Value { get; set; }

        public LedColourType TestScreenEncoder2Colour { get; set; }

        public double TestScreenEncoder3Value { get; set; }

        public LedColourType TestScreenEncoder3Colour { get; set; }

        public double TestScreenEncoder4Value { get; set; }

        public LedColourType TestScreenEncoder4Colour { get; set; }

        public NcGraphicsTopMode TopMode { get; set; }

        public NcGraphicsHuiLayoutSubMode HuiLayoutSubMode { get; set; }

        public NcGraphicsMcuLayoutSubMode McuLayoutSubMode { get; set; }

        public NcGraphicsPluginLayoutSubMode PluginLayoutSubMode { get; set; }
        public NcGraphicsMeterPluginLayoutSubMode MeterPluginLayoutSubMode { get; set; }

        public bool DawDisconnected { get; set; }

        public bool IdentifyActive { get; set; }

        public bool LayerSelectActive { get; set; }

        public bool MeterPluginModeActive { get; set; }

        /// <summary>
        /// Signed bytes, so these two values can hold negative readings from -128 to 127.
        /// </summary>
        internal sbyte m_correlation { get; set; }

        internal sbyte m_stereoBalance { get; set; }

        public MeterPluginRtaScaleTop m_rtaTopScale { get; set; }

        /// <summary>
        /// This scale and the layer option start from an explicit enum member; the other enum
        /// properties start at the value 0.
        /// </summary>
        public MeterPluginRtaScaleBottom m_rtaBottomScale { get; set; } = MeterPluginRtaScaleBottom.MeterPluginRtaScaleBottom1_5;

        public TileObjectDisplayMode m_timecodeMode { get; set; }

        public MeterPluginAnalogueMetersPeakHold AnalogueNeedlePeakHold { get; set; }

        public MeterPluginAnalogueMetersDualFormat AnalogueMetersDualFormat { get; set; }

        public EQGraphScaleData m_eqScaleData { get; set; }

        public byte StringArraySelect { get; set; } = 0;

        public LayerOption ScreenLayerOption { get; set; } = LayerOption.LayerA;

        /// <summary>
        /// Low-zone modes, bar modes and top strings each get four entries; the top strings start
        /// as nulls, unlike the eight-entry string arrays below, which start filled with empty
        /// strings.
        /// </summary>
        public NucleusXGraphicsLowZoneMode[] m_lowZoneModes = new NucleusXGraphicsLowZoneMode[4];

        public BarValueDisplayMode[] m_barDisplayModes = new BarValueDisplayMode[4];

        public string[] m_topStringValues = new string[4];

        /// <summary>
        /// The buffer length comes from the Lissajous helper called with 185, not from a fixed
        /// count, so it follows that calculation.
        /// </summary>
        public IReadOnlyList<byte> m_lissajousData { get; set; } = new byte[LissajousUtils.CalculatePointNumber(185)];

        public IReadOnlyList<byte> m_rtaSourceMeterValues { get; set; } = new byte[62];

        public IReadOnlyList<byte> MeterPeakHoldValues { get; set; } = new byte[2];

        public string[] m_meterValueStringArray = Enumerable.Repeat(string.Empty, 8)
            .ToArray();
        public string[] m_stringArray = Enumerable.Repeat(string.Empty, 8)
            .ToArray();

        public bool DigitalMetersTruePeak { get; set; }
        public NcUf1MidZoneMode MidZoneMode { get; set; }

        /// <summary>
        /// Starts as NumTimeCodeDigits zeroed bytes, ten in all.
        /// </summary>
        public IReadOnlyList<byte> TimecodeSegmentDigits { get; set; } = new byte[NumTimeCodeDigits];
    }
}
