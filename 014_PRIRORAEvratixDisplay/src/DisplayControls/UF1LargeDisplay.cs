using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;

using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.AssignerIO;
using PRIRORA.DeviceManagement.IO.OutputDriver;
using PRIRORA.DeviceManagement.IO.RawMeter;
using PRIRORA.EvratixDisplay.EvratixDisplayManager;
using PRIRORA.EvratixDisplay.Options;
using PRIRORA.EvratixDisplay.Utils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Extensions;
using PRIRORA.Severity;
using PRIRORA.Utils;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Extensions;
using PRIRORA.TalbeVik.Laws;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public partial class Uf1LargeDisplay : QuanoViaControl<Uf1LargeDisplayUpdateInfo, Uf1LargeDisplayLatestValues>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(Uf1LargeDisplay));

        private const ushort HorizontalBarHeight = 32;
        private const byte LargeScreenGroupId = 1; //Each regular module contain 4 STRIP_WIDGETS and 4 LARGE_WIDGETS. The nth STRIP_WIDGET and nth LARGE_WIDGET form a display widget group capable of having their widget layouts switched.  The LARGE_WIDGETS are group ID's starting from 1 and the STRIP WIDGETS are group ID's starting from 2.
        private const ushort TestModeScreenEncoderWidth = 120;
        public const int TopStringMaxLength = 11;
        public const int TrackNameStringMaxLength = 8;
        public const int MaxStringArrayDataCount = 8;
        public const int MaxStringArrayDataLength = 25;
        /// <summary>
        /// Fixed number of timecode character positions, each looked up in the timecode map.
        /// </summary>
        public const int NumTimeCodeDigits = 10;
        /// <summary>
        /// Fixed width of the select/assign field, each character looked up in the select/assign
        /// map.
        /// </summary>
        public const int NumMcuSelectAssignStringCharacters = 2;
        /// <summary>
        /// Upper bound on a single graph data payload.
        /// </summary>
        private const int MaxGraphDataPayloadSize = 250;
        public const int MaxMidiCcLegendLength = 8;
        public const int StandardLowZoneMaxLength = 19;
        public const int MidiCcLowStringMaxLength = 22;

        /// <summary>
        /// Lengths of the first section of the low text zone in each mode. The meter plugin mode
        /// splits the zone into two sections.
        /// </summary>
        public const int HuiChannelModeLowStringFirstSectionLength = 12;
        public const int PluginModeLowStringFirstSectionLength = 11;
        public const int MeterPluginModeLowStringFirstSectionLength = 8;
        public const int MeterPluginModeLowStringSecondSectionLength = 10;

        /// <summary>
        /// EQ frequency display bounds in Hz. The scale bounds below are a separate 0 to 200 range.
        /// </summary>
        private const float Uf1MinEQFreq = 20.0f;
        private const float Uf1MaxEQFreq = 20000.0f;
        private const int Uf1MinEQScaleValue = 0;
        private const int Uf1MaxEQScaleValue = 200;
        /// <summary>
        /// Width of the EQ curve area in pixels.
        /// </summary>
        public const int HorizontalPixelsOnEQDisplay = 250;

        /// <summary>
        /// Number of RTA bars drawn, one value each.
        /// </summary>
        public const int NumRtaBars = 31;
        public const int LissajousDimension = 185;
        public const int StereoBalanceCorrelationTileRange = 48;
        /// <summary>
        /// Upper bound on a single Lissajous data payload.
        /// </summary>
        public const int MaxLissajousPayloadSize = 17113;

        /// <summary>
        /// Brightness is kept within 0 to 15, a four-bit range.
        /// </summary>
        private const int MaxBrightnessValue = 15;
        /// <summary>
        /// Bottom of the linear meter tables. The same value is read as off by the lerp tables.
        /// </summary>
        private const int MinDecibelValue = -120;

        private const string CtrlNamePrefix = "Evratix.Uf1.LargeDisplay";

        private ILaw m_channelEncoderLaw;
        private ILaw m_jogWheelEncoderLaw;
        private ILaw m_screen1EncoderLaw;
        private ILaw m_screen2EncoderLaw;
        private ILaw m_screen3EncoderLaw;
        private ILaw m_screen4EncoderLaw;

        private ILaw m_scrollBarLaw;
        /// <summary>
        /// Scroll bar positions are expressed as a percentage, 0 to 100.
        /// </summary>
        private const int ScrollbarMaxPercentage = 100;

        /// <summary>
        /// Dynamics meters use a fixed 0 to 200 scale rather than decibel bounds.
        /// </summary>
        private static readonly MeterInfo s_channelDynamicsMeterInfo = new MeterInfo(0, 200);
        /// <summary>
        /// RTA values span the full byte range, 0 to 255.
        /// </summary>
        private static readonly MeterInfo s_rtaMinMaxMeterInfo = new MeterInfo(0, 255);

        /// <summary>
        /// The meter range runs up to top plus clipping headroom so overs can be drawn. The
        /// matching text range on the next line stops at top.
        /// </summary>
        private static readonly MeterInfo s_vuMinMaxMeterInfo = new MeterInfo((int)VuMeterLaw.BottomVuDecibelValue, (int)VuMeterLaw.TopVuDecibelValue + VuMeterLaw.MinClippingDecibelValue);
        private static readonly MeterInfo s_vuMinMaxMeterTextInfo = new MeterInfo((int)VuMeterLaw.BottomVuDecibelValue, (int)VuMeterLaw.TopVuDecibelValue);
        private static readonly MeterInfo s_ppmMinMaxMeterInfo = new MeterInfo((int)PpmMeterLaw.BottomDecibelValue, (int)PpmMeterLaw.TopDecibelValue + PpmMeterLaw.MinClippingDecibelValue);
        private static readonly MeterInfo s_ppmMinMaxMeterTextInfo = new MeterInfo((int)PpmMeterLaw.BottomDecibelValue, (int)PpmMeterLaw.TopDecibelValue);
        private static readonly MeterInfo s_barMinMaxMeterInfo = new MeterInfo((int)PeakOnlyMeterLaw.BottomDecibelValue, (int)PeakOnlyMeterLaw.TopDecibelValue + PeakOnlyMeterLaw.MinClippingDecibelValue);

        private static readonly MeterInfo s_barK12SystemMinMaxMeterInfo = new MeterInfo((int)PeakOnlyK12SystemLaw.BottomDecibelValue, (int)PeakOnlyK12SystemLaw.TopDecibelValue + PeakOnlyK12SystemLaw.MinClippingDecibelValue);
        private static readonly MeterInfo s_barK12SystemMinMaxMeterTextInfo = new MeterInfo((int)PeakOnlyK12SystemLaw.BottomDecibelValue, (int)PeakOnlyK12SystemLaw.TopDecibelValue);
        private static readonly MeterInfo s_barK14SystemMinMaxMeterInfo = new MeterInfo((int)PeakOnlyK14SystemLaw.BottomDecibelValue, (int)PeakOnlyK14SystemLaw.TopDecibelValue + PeakOnlyK14SystemLaw.MinClippingDecibelValue);
        private static readonly MeterInfo s_barK14SystemMinMaxMeterTextInfo = new MeterInfo((int)PeakOnlyK14SystemLaw.BottomDecibelValue, (int)PeakOnlyK14SystemLaw.TopDecibelValue);
        private static readonly MeterInfo s_barK20SystemMinMaxMeterInfo = new MeterInfo((int)PeakOnlyK20SystemLaw.BottomDecibelValue, (int)PeakOnlyK20SystemLaw.TopDecibelValue + PeakOnlyK20SystemLaw.MinClippingDecibelValue);
        private static readonly MeterInfo s_barK20SystemMinMaxMeterTextInfo = new MeterInfo((int)PeakOnlyK20SystemLaw.BottomDecibelValue, (int)PeakOnlyK20SystemLaw.TopDecibelValue);

        /// <summary>
        /// The normalised meter has no clipping headroom, so a single range serves both bars and
        /// text.
        /// </summary>
        private static readonly MeterInfo s_normalisedMinMaxMeterInfo = new MeterInfo((int)NormalisedToUnityMeterLaw.BottomDecibelValue, (int)NormalisedToUnityMeterLaw.TopDecibelValue);

        /// <summary>
        /// Two segments: the normal scale from bottom to top, then a separate segment for the
        /// clipping headroom above top. The text ranges below hold only the first segment, because
        /// labels stop at the top value.
        /// </summary>
        private static readonly MeterInfo[] s_vuMeterRangeInfos =
        {
            new MeterInfo((int)VuMeterLaw.BottomVuDecibelValue, VuMeterLaw.TopVuDecibelValue),
            new MeterInfo(VuMeterLaw.TopVuDecibelValue, VuMeterLaw.TopVuDecibelValue + VuMeterLaw.MinClippingDecibelValue)
        };

        private static readonly MeterInfo[] s_vuMeterTextRangeInfos =
        {
            new MeterInfo((int)VuMeterLaw.BottomVuDecibelValue, VuMeterLaw.TopVuDecibelValue)
        };


        /// <summary>
        /// Split into a scale segment and a headroom segment, the same as the VU ranges.
        /// </summary>
        private static readonly MeterInfo[] s_ppmMeterRangeInfos =
        {
            new MeterInfo((int)PpmMeterLaw.BottomDecibelValue, PpmMeterLaw.TopDecibelValue),
            new MeterInfo((int)PpmMeterLaw.TopDecibelValue, PpmMeterLaw.TopDecibelValue + PpmMeterLaw.MinClippingDecibelValue)
        };

        private static readonly MeterInfo[] s_ppmMeterTextRangeInfos =
        {
            new MeterInfo((int)PpmMeterLaw.BottomDecibelValue, (int)PpmMeterLaw.TopDecibelValue)
        };

        /// <summary>
        /// Peak-only bar ranges, split the same way. The K12, K14 and K20 variants below differ
        /// only in the law they read.
        /// </summary>
        private static readonly MeterInfo[] s_barMeterRangeInfos =
        {
            new MeterInfo((int)PeakOnlyMeterLaw.BottomDecibelValue, (int)PeakOnlyMeterLaw.TopDecibelValue),
            new MeterInfo((int)PeakOnlyMeterLaw.TopDecibelValue, (int)(PeakOnlyMeterLaw.TopDecibelValue + PeakOnlyMeterLaw.MinClippingDecibelValue))
        };

        private static readonly MeterInfo[] s_barMeterK12SystemRangeInfos =
        {
            new MeterInfo((int)PeakOnlyK12SystemLaw.BottomDecibelValue, (int)PeakOnlyK12SystemLaw.TopDecibelValue),
            new MeterInfo((int)PeakOnlyK12SystemLaw.TopDecibelValue, (int)(PeakOnlyK12SystemLaw.TopDecibelValue + PeakOnlyK12SystemLaw.MinClippingDecibelValue))
        };

        private static readonly MeterInfo[] s_barMeterK12SystemTextRangeInfos =
        {
            new MeterInfo((int)PeakOnlyK12SystemLaw.BottomDecibelValue, (int)PeakOnlyK12SystemLaw.TopDecibelValue)
        };

        private static readonly MeterInfo[] s_barMeterK14SystemRangeInfos =
        {
            new MeterInfo((int)PeakOnlyK14SystemLaw.BottomDecibelValue, (int)PeakOnlyK14SystemLaw.TopDecibelValue),
            new MeterInfo((int)PeakOnlyK14SystemLaw.TopDecibelValue, (int)(PeakOnlyK14SystemLaw.TopDecibelValue + PeakOnlyK14SystemLaw.MinClippingDecibelValue))
        };

        private static readonly MeterInfo[] s_barMeterK14SystemTextRangeInfos =
        {
            new MeterInfo((int)PeakOnlyK14SystemLaw.BottomDecibelValue, (int)PeakOnlyK14SystemLaw.TopDecibelValue)
        };

        private static readonly MeterInfo[] s_barMeterK20SystemRangeInfos =
        {
            new MeterInfo((int)PeakOnlyK20SystemLaw.BottomDecibelValue, (int)PeakOnlyK20SystemLaw.TopDecibelValue),
            new MeterInfo((int)PeakOnlyK20SystemLaw.TopDecibelValue, (int)(PeakOnlyK20SystemLaw.TopDecibelValue + PeakOnlyK20SystemLaw.MinClippingDecibelValue))
        };

        private static readonly MeterInfo[] s_barMeterK20SystemTextRangeInfos =
        {
            new MeterInfo((int)PeakOnlyK20SystemLaw.BottomDecibelValue, (int)PeakOnlyK20SystemLaw.TopDecibelValue)
        };

        private SignalMeterAssignerControl m_vuPpmMeterControl;
        private SignalMeterAssignerControl m_vuPpmMeterTextControl;

        /// <summary>
        /// One law and one prepare record per strip, indexed 0 to 3 like stripIndex.
        /// </summary>
        private readonly ILaw[] m_barValueLaws = new ILaw[4];
        private readonly PrepareEventArgs[] m_barValuePrepareData = new PrepareEventArgs[4];
        /// <summary>
        /// Single lock object shared by the two per-strip bar arrays above.
        /// </summary>
        private readonly object m_barValuesLock = new object();

        /// <summary>
        /// Four slots, one per strip. Each starts null until a displayer is assigned.
        /// </summary>
        private readonly CyrefenControlDisplayer[] m_topSwitchStateDisplayers = Enumerable.Repeat<CyrefenControlDisplayer>(null, 4).ToArray();
        private readonly List<SignalMeterAssignerControl> m_peakAndRmsMeterControls = new List<SignalMeterAssignerControl>();
        private readonly List<SignalMeterAssignerControl> m_peakAndRmsMeterTextControls = new List<SignalMeterAssignerControl>();
        private readonly List<SignalMeterAssignerControl> m_peakAndRmsMaxMeterControls = new List<SignalMeterAssignerControl>();
        /// <summary>
        /// Meter drivers are collected per kind so they can be handled as a group.
        /// </summary>
        private readonly List<RawLerpToTileMeterDriver> m_vuPpmMeterDrivers = new List<RawLerpToTileMeterDriver>();
        private readonly List<RawLerpToTileMeterDriver> m_barMeterDrivers = new List<RawLerpToTileMeterDriver>();
        private QuanoViaRawMeterManager m_rtaDisplayRtaTileMeterDriver;

        #region Laws
        //Meter laws

        private static readonly ValueTuple<double, byte>[] s_ppmMeterLerp =
        {
                new ValueTuple<double, byte>((double)PpmMeterLaw.OffRange, 0),
                new ValueTuple<double, byte>((double)PpmMeterLaw.OffRange + 1, (byte)PpmMeterTileLaw.MinimumLevel.Value),
                new ValueTuple<double, byte>(0.0, 255),
                new ValueTuple<double, byte>(PpmMeterLaw.TopDecibelValue + PpmMeterLaw.MinClippingDecibelValue, 0),
                new ValueTuple<double, byte>(PpmMeterLaw.TopDecibelValue + PpmMeterLaw.MinClippingDecibelValue + 1, 0)
        };

        /// <summary>
        /// Same shape as the PPM table, built from the VU law and VU tile law.
        /// </summary>
        private static readonly ValueTuple<double, byte>[] s_vuMeterLerp =
        {
                new ValueTuple<double, byte>((double)VuMeterLaw.OffRange, 0),
                new ValueTuple<double, byte>((double)VuMeterLaw.OffRange + 1, (byte)VuMeterTileLaw.MinimumLevel.Value),
                new ValueTuple<double, byte>(0.0, 255),
                new ValueTuple<double, byte>(VuMeterLaw.TopVuDecibelValue + VuMeterLaw.MinClippingDecibelValue, 0),
                new ValueTuple<double, byte>(VuMeterLaw.TopVuDecibelValue + VuMeterLaw.MinClippingDecibelValue + 1, 0)
        };

        /// <summary>
        /// The off-range point maps to 0, and the point 0.1 dB above it maps to the tile law's
        /// minimum level. This keeps any signal above off visible rather than dark.
        /// </summary>
        private static readonly ValueTuple<double, byte>[] s_nonLinearMeterLerp =
        {
            // -14 / 20 = 10 ^ (gain / 10)
            // 20 * LOG ( 10 ^ (-14/20)) = gain = -2.9386016735719725449
            new ValueTuple<double, byte>(+0 * -2.9386016735719725449, 255),
            new ValueTuple<double, byte>(-30 * -2.9386016735719725449, 205),
            new ValueTuple<double, byte>(-60 * -2.9386016735719725449, 179),
            new ValueTuple<double, byte>(-90 * -2.9386016735719725449, 154),
            new ValueTuple<double, byte>((double)PeakOnlyMeterLaw.BottomDecibelValue, 128),
            new ValueTuple<double, byte>((double)PeakOnlyMeterLaw.OffRange, 0),
            new ValueTuple<double, byte>((double)PeakOnlyMeterLaw.OffRange + 0.1, (byte)PeakOnlyTileLaw.MinLevel.Value),
            new ValueTuple<double, byte>(PeakOnlyMeterLaw.TopDecibelValue + PeakOnlyMeterLaw.MinClippingDecibelValue, 0),
            new ValueTuple<double, byte>(PeakOnlyMeterLaw.TopDecibelValue + PeakOnlyMeterLaw.MinClippingDecibelValue + 0.1, 0)
        };

        /// <summary>
        /// Twice as many breakpoints as the non-linear table, at 15-step spacing. The shared
        /// breakpoints keep the same levels (255, 205, 179, 154), so switching between the two
        /// tables does not change those points.
        /// </summary>
        private static readonly ValueTuple<double, byte>[] s_nonLinearX2MeterLerp =
        {
            // -14 / 20 = 10 ^ (gain / 10)
            // 20 * LOG ( 10 ^ (-14/20)) = gain = -2.9386016735719725449
            new ValueTuple<double, byte>(+0 * -2.9386016735719725449, 255),
            new ValueTuple<double, byte>(-15 * -2.9386016735719725449, 230),
            new ValueTuple<double, byte>(-30 * -2.9386016735719725449, 205),
            new ValueTuple<double, byte>(-45 * -2.9386016735719725449, 192),
            new ValueTuple<double, byte>(-60 * -2.9386016735719725449, 179),
            new ValueTuple<double, byte>(-75 * -2.9386016735719725449, 167),
            new ValueTuple<double, byte>(-90 * -2.9386016735719725449, 154),
            new ValueTuple<double, byte>((double)PeakOnlyMeterLaw.BottomDecibelValue, 128), //at the 'bottom' value
            new ValueTuple<double, byte>((double)PeakOnlyMeterLaw.OffRange, 0), //at -120dB (off)
            new ValueTuple<double, byte>((double)PeakOnlyMeterLaw.OffRange + 0.1, (byte)PeakOnlyTileLaw.MinLevel.Value), //min display value of tiles
            new ValueTuple<double, byte>(PeakOnlyMeterLaw.TopDecibelValue + PeakOnlyMeterLaw.MinClippingDecibelValue, 0), //clip above max value (+3TP)
            new ValueTuple<double, byte>(PeakOnlyMeterLaw.TopDecibelValue + PeakOnlyMeterLaw.MinClippingDecibelValue + 0.1, 0) //clip above max value
        };


        /// <summary>
        /// MinDecibelValue (-120) maps to 0, and 2 dB carries the minimum tile level. Changing
        /// MinDecibelValue shifts the bottom of this table and of the linear x2 table together.
        /// </summary>
        private static readonly ValueTuple<double, byte>[] s_linearMeterLerp =
        {//direct mapping from value to 0-255, minimum of 2dB to make sure signal peaking into square wave is still visible, as in the old display palettes
            new ValueTuple<double, byte>(MinDecibelValue, 0),
            new ValueTuple<double, byte>(2, (byte)PeakOnlyTileLaw.MinLevel.Value), //min display value of tiles
            new ValueTuple<double, byte>(0.0, 255),
            new ValueTuple<double, byte>(PeakOnlyMeterLaw.TopDecibelValue + PeakOnlyMeterLaw.MinClippingDecibelValue, 0), //clip above max value (+3TP)
            new ValueTuple<double, byte>(PeakOnlyMeterLaw.TopDecibelValue + PeakOnlyMeterLaw.MinClippingDecibelValue + 0.1, 0) //clip above max value
        };

        /// <summary>
        /// Worked numbers: with MinDecibelValue at -120, the low breakpoints fall at -24, -48, -72
        /// and -96 dB. The middle pair at half of TopDecibelValue and one dB above both hold 128,
        /// giving a flat step before the rise to 255 at TopDecibelValue.
        /// </summary>
        private static readonly ValueTuple<double, byte>[] s_linearX2MeterLerp =
        {//direct mapping from value to 0-255, minimum of 2dB to make sure signal peaking into square wave is still visible, as in the old display palettes
            new ValueTuple<double, byte>(MinDecibelValue, 0),
            new ValueTuple<double, byte>(0.2 * MinDecibelValue, 11),
            new ValueTuple<double, byte>(0.4 * MinDecibelValue, 23),
            new ValueTuple<double, byte>(0.6 * MinDecibelValue, 34),
            new ValueTuple<double, byte>(0.8 * MinDecibelValue, 46),
            new ValueTuple<double, byte>(2, (byte)PeakOnlyTileLaw.MinLevel.Value), //min display value of tiles
            new ValueTuple<double, byte>(0.5 * PeakOnlyMeterLaw.TopDecibelValue, 128),
            new ValueTuple<double, byte>(0.5 * PeakOnlyMeterLaw.TopDecibelValue + 1, 128),
            new ValueTuple<double, byte>(PeakOnlyMeterLaw.TopDecibelValue, 255),
            new ValueTuple<double, byte>(PeakOnlyMeterLaw.TopDecibelValue + PeakOnlyMeterLaw.MinClippingDecibelValue, 0), //clip above max value (+3TP)
            new ValueTuple<double, byte>(PeakOnlyMeterLaw.TopDecibelValue + PeakOnlyMeterLaw.MinClippingDecibelValue + 0.1, 0) //clip above max value
        };

        /// <summary>
        /// Each entry pairs a decibel value with a byte brightness level. The table keeps 255 at 0
        /// dB and falls to 0 at -30 * -2.9386, about 88.16. The last two entries pull the level
        /// back to 0 from top plus clipping headroom upward, so values past that point are blanked.
        /// </summary>
        private static readonly ValueTuple<double, byte>[] s_k12MeterLerp =
        {
            // -14 / 20 = 10 ^ (gain / 10)
            // 20 * LOG ( 10 ^ (-14/20)) = gain = -2.9386016735719725449
            new ValueTuple<double, byte>(+0 * -2.9386016735719725449, 255),
            new ValueTuple<double, byte>(-2 * -2.9386016735719725449, 217),
            new ValueTuple<double, byte>(-4 * -2.9386016735719725449, 191),
            new ValueTuple<double, byte>(-6 * -2.9386016735719725449, 179),
            new ValueTuple<double, byte>(-8 * -2.9386016735719725449, 167),
            new ValueTuple<double, byte>(-10 * -2.9386016735719725449, 155),
            new ValueTuple<double, byte>(-30 * -2.9386016735719725449, 0),
            new ValueTuple<double, byte>((double)PeakOnlyK12SystemLaw.BottomDecibelValue + 1, (byte)Peak12SystemOnlyTileLaw.MinLevel.Value), //min display value of tiles
            new ValueTuple<double, byte>(PeakOnlyK12SystemLaw.TopDecibelValue + PeakOnlyK12SystemLaw.MinClippingDecibelValue, 0), //clip above max value (+3TP)
            new ValueTuple<double, byte>(PeakOnlyK12SystemLaw.TopDecibelValue + PeakOnlyK12SystemLaw.MinClippingDecibelValue + 0.1, 0) //clip above max value
        };

        /// <summary>
        /// Same breakpoints and levels as the K12 table. Only the bottom, minimum tile level and
        /// clipping entries come from the K14 law and tile law.
        /// </summary>
        private static readonly ValueTuple<double, byte>[] s_k14MeterLerp =
        {
            // -14 / 20 = 10 ^ (gain / 10)
            // 20 * LOG ( 10 ^ (-14/20)) = gain = -2.9386016735719725449
            new ValueTuple<double, byte>(+0 * -2.9386016735719725449, 255),
            new ValueTuple<double, byte>(-2 * -2.9386016735719725449, 217),
            new ValueTuple<double, byte>(-4 * -2.9386016735719725449, 191),
            new ValueTuple<double, byte>(-6 * -2.9386016735719725449, 179),
            new ValueTuple<double, byte>(-8 * -2.9386016735719725449, 167),
            new ValueTuple<double, byte>(-10 * -2.9386016735719725449, 155),
            new ValueTuple<double, byte>(-30 * -2.9386016735719725449, 0),
            new ValueTuple<double, byte>((double)PeakOnlyK14SystemLaw.BottomDecibelValue + 1, (byte)Peak14SystemOnlyTileLaw.MinLevel.Value), //min display value of tiles
            new ValueTuple<double, byte>(PeakOnlyK14SystemLaw.TopDecibelValue + PeakOnlyK14SystemLaw.MinClippingDecibelValue, 0), //clip above max value (+3TP)
            new ValueTuple<double, byte>(PeakOnlyK14SystemLaw.TopDecibelValue + PeakOnlyK14SystemLaw.MinClippingDecibelValue + 0.1, 0) //clip above max value
        };

        /// <summary>
        /// Same breakpoints and levels as the K12 table. Only the bottom, minimum tile level and
        /// clipping entries come from the K20 law and tile law.
        /// </summary>
        private static readonly ValueTuple<double, byte>[] s_k20MeterLerp =
        {
            // -14 / 20 = 10 ^ (gain / 10)
            // 20 * LOG ( 10 ^ (-14/20)) = gain = -2.9386016735719725449
            new ValueTuple<double, byte>(+0 * -2.9386016735719725449, 255),
            new ValueTuple<double, byte>(-2 * -2.9386016735719725449, 217),
            new ValueTuple<double, byte>(-4 * -2.9386016735719725449, 191),
            new ValueTuple<double, byte>(-6 * -2.9386016735719725449, 179),
            new ValueTuple<double, byte>(-8 * -2.9386016735719725449, 167),
            new ValueTuple<double, byte>(-10 * -2.9386016735719725449, 155),
            new ValueTuple<double, byte>(-30 * -2.9386016735719725449, 0),
            new ValueTuple<double, byte>((double)PeakOnlyK20SystemLaw.BottomDecibelValue + 1, (byte)Peak20SystemOnlyTileLaw.MinLevel.Value), //min display value of tiles
            new ValueTuple<double, byte>(PeakOnlyK20SystemLaw.TopDecibelValue + PeakOnlyK20SystemLaw.MinClippingDecibelValue, 0), //clip above max value (+3TP)
            new ValueTuple<double, byte>(PeakOnlyK20SystemLaw.TopDecibelValue + PeakOnlyK20SystemLaw.MinClippingDecibelValue + 0.1, 0) //clip above max value
        };


        #endregion Laws

        #region Char to byte array maps
        /// <summary>
        /// Keys are single-character strings. Space maps to 0xFF, used here for a blank digit. Only
        /// digits, ':' and ';' have a code, so any other timecode character has no entry.
        /// </summary>
        private static readonly Dictionary<string, byte> s_supportedTimecodeChars = new Dictionary<string, byte>
        {
            { " ", 0xFF },
            { "0", 0x00 }, { "1", 0x01 }, { "2", 0x02 },  { "3", 0x03 }, { "4", 0x04 },
            { "5", 0x05 }, { "6", 0x06 }, { "7", 0x07 },  { "8", 0x08 }, { "9", 0x09 },
            { ":", 0x0A }, { ";", 0x0b }
        };

        /// <summary>
        /// Select/assign text accepts only space and digits, keyed by char. Digit codes match the
        /// timecode map.
        /// </summary>
        private static readonly Dictionary<char, byte> s_supportedSelAssignChars = new Dictionary<char, byte>
        {
            { ' ', 0xFF },
            { '0', 0x00 }, { '1', 0x01 }, { '2', 0x02 },  { '3', 0x03 }, { '4', 0x04 },
            { '5', 0x05 }, { '6', 0x06 }, { '7', 0x07 },  { '8', 0x08 }, { '9', 0x09 }
        };
        #endregion Char to byte array maps

        /// <summary>
        /// Builds every control of the large screen up front. Nothing is created lazily after
        /// construction.
        /// </summary>
        public Uf1LargeDisplay(PriroraDevice priroraDevice, QuanoVia quanoVia, AssignerRegularity assignerRegularity, int regular) : base(priroraDevice, quanoVia, CtrlNamePrefix, assignerRegularity, regular)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, $"Created {nameof(Uf1LargeDisplay)}");
            // Strip controls are created first, then the module's own panel, then test mode. All
            // three take their regulars from the same assignerRegularity and regular passed to the
            // base.
            CreateStripControls(regular);
            CreateNonStripControls(assignerRegularity, regular);
            CreateTestModeControls(assignerRegularity, regular);
        }

        /// <summary>
        /// Maps a strip index within this module to the strip's own regular. It is based at
        /// DurationMeter.Min(), while the module regular is based at StripWidgetBase.Min().
        /// </summary>
        private static int GetStripRegular(byte stripIndex, int uf1Regular)
        {
            // Precondition: a module has exactly four strips (0 to 3). A larger index would land
            // on the first strip regular of the next module.
            PriroraAssert.Assert(stripIndex < 4);
            // Worked example: with uf1Regular one above StripWidgetBase.Min() and stripIndex 2,
            // this gives 1*4 + 2 + DurationMeter.Min(), that is DurationMeter.Min() + 6. Each
            // module owns four consecutive strip regulars, so strips of neighbouring modules never
            // share a number.
            return ((uf1Regular - AssignerRegularity.StripWidgetBase.Min())*4 + stripIndex + AssignerRegularity.DurationMeter.Min());  // Uf1 has 4 strips in one module, spaced 4 regulars apart (a control module has a spec of 4 regulars)
        }
    }
}
