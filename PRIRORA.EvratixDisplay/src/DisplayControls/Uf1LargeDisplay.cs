/*
 * Holds the state of the UF1 large display: length and range limits for strings, EQ, RTA,
 * Lissajous and meter data, the encoder laws, meter drivers and meter assigner controls, and
 * static meter tables and character maps. The constructor passes the device, the QuanoVia, the
 * control-name prefix, the regularity and the regular to the base class. It then builds strip
 * controls, non-strip controls and test-mode controls, in that order. GetStripRegular turns a
 * strip index within a module into its own regular, so the four strips of one module never share a
 * value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;

using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.RawMeter;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.Utils;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Laws;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public partial class Uf1LargeDisplay : QuanoViaControl<Uf1LargeDisplayUpdateInfo, Uf1LargeDisplayLatestValues>
    {
        private const ushort HorizontalBarHeight = 32;
        private const byte LargeScreenGroupId = 1; //Each regular module contain 4 STRIP_WIDGETS and 4 LARGE_WIDGETS. The nth STRIP_WIDGET and nth LARGE_WIDGET form a display widget group capable of having their widget layouts switched.  The LARGE_WIDGETS are group ID's starting from 1 and the STRIP WIDGETS are group ID's starting from 2.
        private const ushort TestModeScreenEncoderWidth = 120;
        public const int TopStringMaxLength = 11;
        public const int TrackNameStringMaxLength = 8;
        /// <summary>
        /// Together these bound a string array payload to eight entries of up to 25 characters
        /// each, at most 200 characters in all.
        /// </summary>
        public const int MaxStringArrayDataCount = 8;
        public const int MaxStringArrayDataLength = 25;
        public const int NumTimeCodeDigits = 10;
        public const int NumMcuSelectAssignStringCharacters = 2;
        private const int MaxGraphDataPayloadSize = 250;
        public const int MaxMidiCcLegendLength = 8;
        public const int StandardLowZoneMaxLength = 19;
        public const int MidiCcLowStringMaxLength = 22;

        /// <summary>
        /// The low zone string is split into fixed-width sections whose first-section width depends
        /// on the mode. The two meter-plugin sections together take 18 characters, one fewer than
        /// StandardLowZoneMaxLength.
        /// </summary>
        public const int HuiChannelModeLowStringFirstSectionLength = 12;
        public const int PluginModeLowStringFirstSectionLength = 11;
        public const int MeterPluginModeLowStringFirstSectionLength = 8;
        public const int MeterPluginModeLowStringSecondSectionLength = 10;

        /// <summary>
        /// The frequency limits span a factor of 1000, from 20.0 to 20000.0. The scale limits allow
        /// 201 integer steps, from 0 to 200.
        /// </summary>
        private const float Uf1MinEQFreq = 20.0f;
        private const float Uf1MaxEQFreq = 20000.0f;
        private const int Uf1MinEQScaleValue = 0;
        private const int Uf1MaxEQScaleValue = 200;
        public const int HorizontalPixelsOnEQDisplay = 250;

        public const int NumRtaBars = 31;
        public const int LissajousDimension = 185;
        public const int StereoBalanceCorrelationTileRange = 48;
        public const int MaxLissajousPayloadSize = 17113;

        /// <summary>
        /// 15 is the largest value that fits in four bits.
        /// </summary>
        private const int MaxBrightnessValue = 15;
        private const int MinDecibelValue = -120;

        private const string CtrlNamePrefix = "Evratix.Uf1.LargeDisplay";

        /// <summary>
        /// There is one law per encoder: the channel encoder, the jog wheel, and each of the four
        /// screen encoders.
        /// </summary>
        private ILaw m_channelEncoderLaw;
        private ILaw m_jogWheelEncoderLaw;
        private ILaw m_screen1EncoderLaw;
        private ILaw m_screen2EncoderLaw;
        private ILaw m_screen3EncoderLaw;
        private ILaw m_screen4EncoderLaw;

        private const int ScrollbarMaxPercentage = 100;

        private static readonly MeterInfo s_channelDynamicsMeterInfo;
        private static readonly MeterInfo s_rtaMinMaxMeterInfo;

        private static readonly MeterInfo s_vuMinMaxMeterInfo;
        private static readonly MeterInfo s_vuMinMaxMeterTextInfo;
        private static readonly MeterInfo s_ppmMinMaxMeterInfo;
        private static readonly MeterInfo s_ppmMinMaxMeterTextInfo;
        private static readonly MeterInfo s_barMinMaxMeterInfo;

        private static readonly MeterInfo s_barK12SystemMinMaxMeterInfo;
        private static readonly MeterInfo s_barK12SystemMinMaxMeterTextInfo;
        private static readonly MeterInfo s_barK14SystemMinMaxMeterInfo;
        private static readonly MeterInfo s_barK14SystemMinMaxMeterTextInfo;
        private static readonly MeterInfo s_barK20SystemMinMaxMeterInfo;
        private static readonly MeterInfo s_barK20SystemMinMaxMeterTextInfo;

        private static readonly MeterInfo s_normalisedMinMaxMeterInfo;

        /// <summary>
        /// Each range-info array has a matching text array, so the graphical and text forms of a
        /// meter scale are kept as separate tables.
        /// </summary>
        private static readonly MeterInfo[] s_vuMeterRangeInfos;

        private static readonly MeterInfo[] s_vuMeterTextRangeInfos;


        private static readonly MeterInfo[] s_ppmMeterRangeInfos;

        private static readonly MeterInfo[] s_ppmMeterTextRangeInfos;

        private static readonly MeterInfo[] s_barMeterRangeInfos;

        private static readonly MeterInfo[] s_barMeterK12SystemRangeInfos;

        private static readonly MeterInfo[] s_barMeterK12SystemTextRangeInfos;

        private static readonly MeterInfo[] s_barMeterK14SystemRangeInfos;

        private static readonly MeterInfo[] s_barMeterK14SystemTextRangeInfos;

        private static readonly MeterInfo[] s_barMeterK20SystemRangeInfos;

        private static readonly MeterInfo[] s_barMeterK20SystemTextRangeInfos;

        private SignalMeterAssignerControl m_vuPpmMeterControl;
        private SignalMeterAssignerControl m_vuPpmMeterTextControl;

        /// <summary>
        /// Each of these arrays has four slots, the same as the strip count that GetStripRegular
        /// asserts. A law and its prepare data share the same slot index.
        /// </summary>
        private readonly ILaw[] m_barValueLaws = new ILaw[4];
        private readonly PrepareEventArgs[] m_barValuePrepareData = new PrepareEventArgs[4];
        /// <summary>
        /// This is a private object used only as a lock, so no outside code can take the same lock.
        /// </summary>
        private readonly object m_barValuesLock = new object();

        /// <summary>
        /// The array starts as four null entries. Any code that reads a slot must allow for null
        /// until a displayer is stored there.
        /// </summary>
        private readonly CyrefenControlDisplayer[] m_topSwitchStateDisplayers = Enumerable.Repeat<CyrefenControlDisplayer>(null, 4).ToArray();
        private readonly List<SignalMeterAssignerControl> m_peakAndRmsMeterControls = new List<SignalMeterAssignerControl>();
        private readonly List<SignalMeterAssignerControl> m_peakAndRmsMeterTextControls = new List<SignalMeterAssignerControl>();
        private readonly List<SignalMeterAssignerControl> m_peakAndRmsMaxMeterControls = new List<SignalMeterAssignerControl>();
        /// <summary>
        /// The VU/PPM drivers and the bar drivers are kept in separate lists, so each meter family
        /// can be handled on its own.
        /// </summary>
        private readonly List<RawLerpToTileMeterDriver> m_vuPpmMeterDrivers = new List<RawLerpToTileMeterDriver>();
        private readonly List<RawLerpToTileMeterDriver> m_barMeterDrivers = new List<RawLerpToTileMeterDriver>();
        private QuanoViaRawMeterManager m_rtaDisplayRtaTileMeterDriver;

        #region Laws
        //Meter laws (the static constructor in Uf1LargeDisplay.TablesGraphDataAndValueHandlers.cs sets these and the meter infos above)

        private static readonly ValueTuple<double, byte>[] s_ppmMeterLerp;

        private static readonly ValueTuple<double, byte>[] s_vuMeterLerp;

        private static readonly ValueTuple<double, byte>[] s_nonLinearMeterLerp;

        private static readonly ValueTuple<double, byte>[] s_nonLinearX2MeterLerp;


        private static readonly ValueTuple<double, byte>[] s_linearMeterLerp;

        private static readonly ValueTuple<double, byte>[] s_linearX2MeterLerp;

        private static readonly ValueTuple<double, byte>[] s_k12MeterLerp;

        private static readonly ValueTuple<double, byte>[] s_k14MeterLerp;

        private static readonly ValueTuple<double, byte>[] s_k20MeterLerp;


        #endregion Laws

        #region Char to byte array maps
        /// <summary>
        /// This map uses string keys, so a timecode entry may match more than one character. The
        /// select/assign map below works one char at a time.
        /// </summary>
        private static readonly Dictionary<string, byte> s_supportedTimecodeChars;

        private static readonly Dictionary<char, byte> s_supportedSelAssignChars;
        #endregion Char to byte array maps

        public Uf1LargeDisplay(PriroraDevice priroraDevice, QuanoVia quanoVia, AssignerRegularity assignerRegularity, int regular) : base(priroraDevice, quanoVia, CtrlNamePrefix, assignerRegularity, regular)
        {
            // The trace is written before any controls are built, so it appears even if building a
            // control later throws.
            s_trace.TraceEvent(TraceEventType.Verbose, $"Created {nameof(Uf1LargeDisplay)}");
            // Strip controls get only the module regular, from which per-strip regulars are
            // derived. The non-strip and test-mode controls also get the regularity.
            CreateStripControls(regular);
            CreateNonStripControls(assignerRegularity, regular);
            CreateTestModeControls(assignerRegularity, regular);
        }

        private static int GetStripRegular(byte stripIndex, int uf1Regular)
        {
            // Only strip indices 0 to 3 are valid.
            PriroraAssert.Assert(stripIndex < 4);
            // For example, with uf1Regular two above StripWidgetBase.Min() and stripIndex 3, the
            // result is 2*4+3 = 11 above DurationMeter.Min(). The next module's strips then start
            // at 12.
            return ((uf1Regular - AssignerRegularity.StripWidgetBase.Min())*4 + stripIndex + AssignerRegularity.DurationMeter.Min());  // Uf1 has 4 strips in one module, spaced 4 regulars apart (a control module has a spec of 4 regulars)
        }
    }
}
