/*
 * Holds fixed legend lists for console functions, one static read-only list per function, with
 * entries ordered from the shortest abbreviation to the longest name. Every list here grows in
 * length entry by entry, so the last entry that fits a given width is the longest legend that
 * fits. Each list is an array set when the type is initialised. Only the talkback list depends on
 * an outside flag.
 */
using System.Collections.Generic;

namespace PRIRORA.DisplayUtils
{
    // Class to hold standard legends for when we legends to appear first in a string.
    //
    // The lists represent two (sometimes three) formats:
    // (1) An abbreviation begining with a capital letter
    // (2) A full name begining with a capital letter
    // (3) A full name with no space begining with a lower letter. This is only used for Parameter Hashes for version 
    //     numbers of 6.0 and higher.
    //
    // In general each subsequent item in the list is longer than the item before. There are some exceptions to this
    // but for the most part it works.
    //
    // N.B. Should the references to options remain?
    //
    public static class StandardLegends
    {
        /// <summary>
        /// "FreqHPF" is the no-space form, placed between "HPF" and "Freq HPF"; lengths of 3, 7 and
        /// 8 keep the short-to-long order.
        /// </summary>
        public static readonly IReadOnlyList<string> HpfFreqLegends = new[] {"HPF", "FreqHPF", "Freq HPF"};
        /// <summary>
        /// Matches the HPF list entry for entry with LPF in place of HPF, so both filters get the
        /// same three width steps.
        /// </summary>
        public static readonly IReadOnlyList<string> LpfFreqLegends = new[] {"LPF", "FreqLPF", "Freq LPF"};
        /// <summary>
        /// A one-entry list gives the same legend at every width; the same holds for Solo, AFL,
        /// PFL, Tone and the other one-entry lists below.
        /// </summary>
        public static readonly IReadOnlyList<string> ZeroGainLegends = new[] { "0 dB" };
        public static readonly IReadOnlyList<string> SoloLegends = new[] {"Solo"};
        public static readonly IReadOnlyList<string> AflLegends = new[] {"AFL"};
        public static readonly IReadOnlyList<string> PflLegends = new[] {"PFL"};
        /// <summary>
        /// Its first entry is the same "Solo" as in SoloLegends, so at the shortest width the two
        /// read alike; only the longer entries show the trim.
        /// </summary>
        public static readonly IReadOnlyList<string> PreTrimSoloLegends = new[] {"Solo", "Trim Solo", "Pre Trim Solo"};
        public static readonly IReadOnlyList<string> ToneLegends = new[] {"Tone"};
        public static readonly IReadOnlyList<string> IdentLegends = new[] {"Id", "Ident"};
        /// <summary>
        /// The flag is read once, when the type is initialised, so a later change to it does not
        /// switch between "Talk" and the "TB" pair.
        /// </summary>
        public static readonly IReadOnlyList<string> TalkbackLegends = Options.Options.IsControlRoomCoreFamily ? 
            new[] {"Talk"} : new[] {"TB", "TB IN"};
        /// <summary>
        /// Lengths run 4, 5, 8, one character apart at first, so a width just one character wider
        /// already picks the next entry.
        /// </summary>
        public static readonly IReadOnlyList<string> FeedbackLegends = new[] {"FBck", "FBack", "Feedback"};
        public static readonly IReadOnlyList<string> SensitivityLegends = new[] {"Sns", "Senstvty", "Sensitivity"};
        public static readonly IReadOnlyList<string> GainLegends = new[] {"Gain"};
        /// <summary>
        /// Shares its first entry "Gain" with GainLegends, so the two only differ once a width of
        /// five or more characters allows "Gains".
        /// </summary>
        public static readonly IReadOnlyList<string> GainsLegends = new[] {"Gain", "Gains"};
        public static readonly IReadOnlyList<string> FreqLegends = new[] {"Freq", "Frequency"};
        /// <summary>
        /// DelayLegends, FxDelayLegends and the first two entries of ReverbPreDelayLegends hold the
        /// same strings in separate arrays, so changing one leaves the others unchanged.
        /// </summary>
        public static readonly IReadOnlyList<string> DelayLegends = new[] {"Dly", "Delay"};
        public static readonly IReadOnlyList<string> SpeedLegends = new[] {"Spd", "Speed"};
        public static readonly IReadOnlyList<string> FilterTypeLegends = new[] {"FTyp", "FiltType", "Filter Type"};
        public static readonly IReadOnlyList<string> SoloBusAssignmentFunctionLegends = new[] {"SBus", "Solo Bus"};
        public static readonly IReadOnlyList<string> IOCompensationGainFunctionLegends= new[] {"CmpG", "Comp Gain", "Compensation Gain"};
        public static readonly IReadOnlyList<string> MuteLegends = new[] {"Mute"};
        public static readonly IReadOnlyList<string> CutLegends = new[] {"Cut"};
        public static readonly IReadOnlyList<string> LevelLegends = new[] {"Lvl", "Level"};
        /// <summary>
        /// The phase, polarity and all-pass polarity lists all start with "Ø", so at their shortest
        /// width these functions show the same legend.
        /// </summary>
        public static readonly IReadOnlyList<string> PhaseLegends = new[] {"Ø"};
        public static readonly IReadOnlyList<string> PhaseLeftLegends = new[] {"ØL"};
        public static readonly IReadOnlyList<string> PhaseRightLegends = new[] {"ØR"};
        public static readonly IReadOnlyList<string> PolarityLegends = new[] {"Ø", "Polarity"};
        public static readonly IReadOnlyList<string> AllPassPolarityLegends = new[] {"Ø", "All Pass Ø"};
        public static readonly IReadOnlyList<string> DimLegends = new[] {"Dim"};
        public static readonly IReadOnlyList<string> DimLevelLegends = new[] {"Dim", "Dim Level"};
        public static readonly IReadOnlyList<string> BandwidthLegends = new[] {"BW", "Bwdth", "Bandwidth"};
        /// <summary>
        /// "IN" is also the first entry of the dynamics filters and FX in lists, so those read the
        /// same as this one at the narrowest width.
        /// </summary>
        public static readonly IReadOnlyList<string> InLegends = new[] {"IN"};
        public static readonly IReadOnlyList<string> RateLegends = new[] {"Rate"};
        public static readonly IReadOnlyList<string> MonoLegends = new[] {"M", "Mono"};
        public static readonly IReadOnlyList<string> StereoLegends = new[] {"St", "Stereo"};
        public static readonly IReadOnlyList<string> FormatLegends = new[] {"Fmt", "Format"};
        public static readonly IReadOnlyList<string> DynAttackLegends  = new[] { "Atk", "Attack" };
        public static readonly IReadOnlyList<string> DynReleaseLegends = new[] { "Rel", "Release" };
        /// <summary>
        /// The four entries run 4, 6, 8 and 9 characters, giving more intermediate steps than most
        /// lists here.
        /// </summary>
        public static readonly IReadOnlyList<string> DynThresholdLegends = new[] { "Thrs", "Thresh", "Threshld",
            "Threshold"};
        public static readonly IReadOnlyList<string> DynRatioLegends = new[] { "Rtio", "Ratio" };
        public static readonly IReadOnlyList<string> DynRangeLegends = new[] { "Rnge", "Range" };
        public static readonly IReadOnlyList<string> DynMakeUpGainLegends = new[] { "Mkup", "Makeup", "Makeup Gain" };
        /// <summary>
        /// Starts with the three-letter "AMG" but then grows through "Auto Makeup" to "Auto Makeup
        /// Gain", lengths 3, 11 and 16.
        /// </summary>
        public static readonly IReadOnlyList<string> DynAutoMakeUpGainLegends = new[] { "AMG", "Auto Makeup", 
            "Auto Makeup Gain" };
        public static readonly IReadOnlyList<string> DynKneeLegends = new[] { "Knee" };
        public static readonly IReadOnlyList<string> DynFiltersInLegends = new[] { "IN", "Fltrs IN", "Filters IN" };
        public static readonly IReadOnlyList<string> DynHoldLegends = new[] { "Hold" };
        public static readonly IReadOnlyList<string> ExtSidechainLegends = new[] { "Key", "Ext Key" };
        public static readonly IReadOnlyList<string> DynPeakModeLegends = new[] { "Pk", "Peak", "Peak Mode" };
        /// <summary>
        /// Has the same contents as FreqLegends, and the next list the same as GainLegends, each in
        /// its own array, so changing one leaves the other unchanged.
        /// </summary>
        public static readonly IReadOnlyList<string> EQFreqLegends = new[] {"Freq", "Frequency"};
        public static readonly IReadOnlyList<string> EQGainLegends = new[] {"Gain"};
        public static readonly IReadOnlyList<string> EQQLegends = new[] {"Q"};
        public static readonly IReadOnlyList<string> PanLeftRightLegends = new[] {"Pan"};
        public static readonly IReadOnlyList<string> PanWidthLegends = new[] {"Wid", "Width"};
        public static readonly IReadOnlyList<string> PanDivergenceLegends = new[] {"Div", "Diverge", "Divergence"};
        /// <summary>
        /// Four entries of 4, 7, 11 and 14 characters; the middle two differ only in how much of
        /// "Divergence" follows "F/R".
        /// </summary>
        public static readonly IReadOnlyList<string> PanFrontRearDivergenceLegends = new[] {"FRDv", "F/R Div", 
            "F/R Diverge", "F/R Divergence"};
        public static readonly IReadOnlyList<string> PanFrontRearLegends = new[] {"F/R", "Frt/Rr", "Front/Rear"};
        public static readonly IReadOnlyList<string> PanBottomTopLegends = new[] {"B/T", "Btm/Top", "Bottom/Top"};
        public static readonly IReadOnlyList<string> PanDepthLegends = new[] {"Dep", "Depth"};
        public static readonly IReadOnlyList<string> PanHeightLegends = new[] {"Hght", "Height"};
        /// <summary>
        /// Both LFE pan lists begin with "LF", the same label the meter converter gives its LFE
        /// bar, so they only differ at longer widths.
        /// </summary>
        public static readonly IReadOnlyList<string> PanLfeLegends = new[] {"LF", "LF Gain"};
        public static readonly IReadOnlyList<string> PanFeedLfeOnlyLegends = new[] {"LF", "LF Only"};
        public static readonly IReadOnlyList<string> ThetaPanAngleLegends = new[] {"Ang", "Angle"};
        public static readonly IReadOnlyList<string> ThetaPanSpreadLegends = new[] {"Sprd", "Spread"};
        // N.B. The existing code is confusing - how can Width belong to both Pan and Theta Pan?
        public static readonly IReadOnlyList<string> ThetaPanWidthLegends = PanWidthLegends;
        /// <summary>
        /// The left-leg and right-leg pan lists differ only in their first letter, keeping their
        /// lengths equal at each step, 4 then 8 and 9.
        /// </summary>
        public static readonly IReadOnlyList<string> LeftLegPanLeftRightLegends = new[] {"LPan", "Left Pan"};
        public static readonly IReadOnlyList<string> RightLegPanLeftRightLegends = new[] {"RPan", "Right Pan"};
        public static readonly IReadOnlyList<string> BalanceLegends = new[] {"Bal", "Balance"};
        /// <summary>
        /// Starts with "IN" like InLegends; only "FX IN", five characters, tells the FX switch
        /// apart.
        /// </summary>
        public static readonly IReadOnlyList<string> FxInLegends = new[] {"IN", "FX IN"};
        public static readonly IReadOnlyList<string> FxMixLegends = new[] {"Mix"};
        public static readonly IReadOnlyList<string> FxInputGainLegends = new[] {"Gain", "In Gain", "Input Gain"};
        public static readonly IReadOnlyList<string> FxOutputGainLegends = new[] {"OGn", "Out Gain", "Output Gain"};
        public static readonly IReadOnlyList<string> FxEQInLegends = new[] {"EQ", "EQ IN"};
        public static readonly IReadOnlyList<string> FxDelayLegends = new[] {"Dly", "Delay"};
        public static readonly IReadOnlyList<string> FxTempoDelayLegends = new[] {"Tmp", "Tempo"};
        public static readonly IReadOnlyList<string> FxWidthLegends = new[] {"Wdth", "Width"};
        public static readonly IReadOnlyList<string> FxWeightLegends = new[] {"Wght", "Weight"};
        public static readonly IReadOnlyList<string> FxAmountLegends = new[] {"Amnt", "Amount"};
        public static readonly IReadOnlyList<string> FxTextureLegends = new[] {"Txtr", "Texture"};
        public static readonly IReadOnlyList<string> FxSpeedLegends = new[] {"Spd", "Speed"};
        /// <summary>
        /// Its first entry "Rate" is also the only entry of RateLegends, so the plain and
        /// modulation rates look alike when narrow.
        /// </summary>
        public static readonly IReadOnlyList<string> ModRateLegends = new[] {"Rate", "Mod Rate"};
        public static readonly IReadOnlyList<string> ModRateLowLegends = new[] {"LoRt", "Lo Rate"};
        public static readonly IReadOnlyList<string> ModRateMidLegends = new[] {"MdRt", "Mid Rate"};
        public static readonly IReadOnlyList<string> ModRateHighLegends = new[] {"HiRt", "Hi Rate"};
        /// <summary>
        /// "ModDepth" and "Mod Depth" follow the plain "Depth", so at widths of 5 to 7 this reads
        /// the same as PanDepthLegends' longer entry.
        /// </summary>
        public static readonly IReadOnlyList<string> ModDepthLegends = new[] {"Dpth", "Depth", "ModDepth",
            "Mod Depth"};
        public static readonly IReadOnlyList<string> ModDepthLowLegends = new[] {"LoDp", "Lo Depth"};
        public static readonly IReadOnlyList<string> ModDepthMidLegends = new[] {"MdDp", "MidDepth", "Mid Depth"};
        public static readonly IReadOnlyList<string> ModDepthHighLegends = new[] {"HiDp", "Hi Depth"};
        /// <summary>
        /// "RoomSize" is the no-space form between "Size" and "Room Size", like "GateTime" in the
        /// gate time list below.
        /// </summary>
        public static readonly IReadOnlyList<string> ReverbSizeLegends = new[] {"Size", "RoomSize", "Room Size"};
        public static readonly IReadOnlyList<string> ReverbDampingLegends = new[] {"Damp", "Damping"};
        public static readonly IReadOnlyList<string> ReverbDampingHighLegends = new[] {"DmpH", "Damp Hi", "Damping Hi"};
        public static readonly IReadOnlyList<string> ReverbDampingLowLegends = new[] {"DmpL", "Damp Lo", "Damping Lo"};
        public static readonly IReadOnlyList<string> ReverbPreDelayLegends = new[] {"Dly", "Delay", "Pre Delay"};
        public static readonly IReadOnlyList<string> ReverbColourLegends = new[] {"Col", "Colour"};
        public static readonly IReadOnlyList<string> ReverbDiffusionLegends = new[] {"Dif", "Diffusion"};
        public static readonly IReadOnlyList<string> ReverbDecayLegends = new[] {"Dcy", "Decay"};
        /// <summary>
        /// Entries of 4, 5 and 8 characters; the colon forms keep the mix ratio readable once the
        /// width allows more than four characters.
        /// </summary>
        public static readonly IReadOnlyList<string> ReverbERVerbMixLegends = new[] {"ERRv", "ER:RV", "ER : Rev"};
        public static readonly IReadOnlyList<string> ReverbGateTimeLegends = new[] {"Time", "GateTime", "Gate Time"};
        public static readonly IReadOnlyList<string> ChorusVoicesLegends = new[] {"Vocs", "Voices"};
        /// <summary>
        /// MeterAttackLegends and MeterReleaseLegends have the same contents as the dynamics attack
        /// and release lists, each in its own array.
        /// </summary>
        public static readonly IReadOnlyList<string> MeterAttackLegends = new[] {"Atk", "Attack"};
        public static readonly IReadOnlyList<string> MeterReleaseLegends = new[] {"Rel", "Release"};
        public static readonly IReadOnlyList<string> MeterTypeLegends = new[] {"Type", "Meter Type"};
        /// <summary>
        /// "Hold" is also the only entry of DynHoldLegends, so the two hold functions differ only
        /// at widths of nine characters or more.
        /// </summary>
        public static readonly IReadOnlyList<string> MeterPeakHoldTimeLegends = new[] {"Hold", "Peak Hold",
            "Peak Hold Time"};
    }
}
