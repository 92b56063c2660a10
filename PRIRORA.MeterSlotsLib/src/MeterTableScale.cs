using System;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib;

/// <summary>
/// static functions that work with scale values
/// </summary>
public static class MeterTableScale
{
    /// <summary>
    /// Returns a delta in db apropriate for the given db value.  This function defines the delta in db
    /// that must change a scale value to alter the decay rate of the meter gaussian function.
    /// We maintain a smoothcurve for the delta at each slot.  We calculate the attack and decay delta
    /// values by multiplying the base attack/delta time with the scale delta factor returned from this function.
    /// </summary>
    /// <param name="inAttackPhase">true iff this is a change caused by update from a OnMsg while in attack phase.</param>
    /// <param name="curDb">current Db at the slot</param>
    /// <param name="meterType">meter type</param>
    /// <param name="attackDeltaDb">Also called probable overload db.  This is needed by ThunderMeter to scale attack segment over probable overload range.
    /// If not pass in null, the global setting (settable from front panel) will be used</param>
    /// <param name="releaseDeltaDb">Also called probable release db.  This is needed by ThunderMeter to scale release segment over probable release range.
    /// If not pass in null, the global setting (settable from front panel) will be used</param>
    public static double GetScaledDeltaDb(
        bool inAttackPhase,
        double curDb,
        MeterDisplayType meterType,
        double? attackDeltaDb = null,
        double? releaseDeltaDb = null)
    {
        // changePoints and deltaScales are parallel arrays. Each change point must line up with
        // the scale at the same index, and changePoints must be sorted ascending because
        // Array.BinarySearch is used.
        double[] changePoints;
        double[] deltaScales;

        double deltaDb;
            
        if (inAttackPhase)
        {
            deltaDb = attackDeltaDb ?? MeterSettings.Instance.AttackDelta;
        }
        else
        {
            deltaDb = releaseDeltaDb ?? MeterSettings.Instance.ReleaseDelta;
        }
            
        // Only the signal-style meters have a piecewise scale. For any other type the unscaled
        // attack or release delta is returned unchanged.
        switch (meterType)
        {
                
            case MeterDisplayType.SignalSmall:
                changePoints = signalSmallScaleChangePoints;
                deltaScales = signalSmallDeltaScales;
                break;
            case MeterDisplayType.SignalLarge:
                changePoints = signalLargeScaleChangePoints;
                deltaScales = signalLargeDeltaScales;
                break;
            case MeterDisplayType.SignalOverloadable:
                changePoints = signalOverloadableScaleChangePoints;
                deltaScales = signalOverloadableDeltaScales;
                break;
            case MeterDisplayType.SignalOverview:
                changePoints = signalSmallScaleChangePoints;
                deltaScales = signalSmallDeltaScales;
                // The overview meter ignores both the passed-in deltas and the global settings,
                // and always uses its own fixed attack and release deltas.
                deltaDb = inAttackPhase ? TempestMeterConstants.OverviewAttackDelta : TempestMeterConstants.OverviewReleaseDelta;
                break;
            case MeterDisplayType.PhaseScopeSignal:
                changePoints = phaseScopeSignalScaleChangePoints;
                deltaScales = phaseScopeSignalDeltaScales;
                break;
            case MeterDisplayType.BroadcastSignal:
                changePoints = broadcastSignalChangePoints;
                deltaScales = broadcastSignalDeltaScales;
                break;
            case MeterDisplayType.TruePeak:
                changePoints = s_truePeakChangePoints;
                deltaScales = s_truePeakDeltaScales;
                break;

                // for all others, we return the default delta Db assigned to the meter type.
            default:
                return deltaDb;
        }
            
        double deltaScale = 1.0;

        // we binary search on curDb(value in db), 
        // if we found exact match, we will use that scale value.
        // if we didn't find any match, the index would tell us that the nearest(but less) change point to our curDb (in db).  
        // we will use this index to find our scale from deltaScales.
        var index = Array.BinarySearch(changePoints, curDb);
        // A negative result is the bitwise complement of the index of the first element greater
        // than curDb.
        if (index < 0)
        {
            // A result of -1 means curDb is below the first change point. The scale stays at 1.0,
            // so the full delta is returned.
            if (index == -1) // curDb lies below the first change point; the default scale is kept.
            {
                /* Intentionally Left Blank */
            }
            else
            {
                // After the complement, index points to the first change point above curDb, and
                // the decrement below selects the change point at or below it. Example for
                // SignalSmall: curDb -30 gives ~(-3) = 2, then 1, so the scale is 1.0. A curDb
                // above the last change point gives Length, then Length-1, which selects the last
                // scale.
                index = ~index; // reverse; it contains desired extend(or appxomity) nearst index for changepoint.
                // in our scale, choosing the appropriate index depends on our range
                // after scaling, note that changePoints array should have the same number of elements as deltaScale array.
                // we choose a desired index according to the following cases:
                // changePoints, deltaScales, index:
                //   fh,fh,sh   ,   +,f,  1  |
                //    +,f,  2   :   f,sh, 1  |
                //    f,sh, 3   :   sh,sh,2  |
                //   sh,sh, 5   :   sh,n, 0  v (and, if there were more, we would do the same, reducing index each time.)
                // therefor, in general we subtract one from the preliminary index value.
                index--;
                deltaScale = deltaScales[index];
            }
        }
        else
        {
            // On an exact match the scale at the matching change point is used. For example, -24
            // on SignalSmall gives 0.5.
            deltaScale = deltaScales[index];
        }

        // Example: a release delta of 2 at -10 dB on SignalSmall falls in the -6 segment's
        // predecessor (-24), so 2 * 0.5 = 1.
        var retval = deltaDb * deltaScale;
        return retval;
    }

    /// <summary>
    /// Returns in the range [0f, 1f] proportional to the distance from the smallest to equal or greated value in the Labels array for the given meterType.
    /// </summary>
    public static double GetMeterFill(double dbLevel, MeterDisplayType meterType)
    {
        // get from the labels of the particular meter type.
        var labels = Labels(meterType);

        // Negative levels on the bidirectional meter are mirrored onto the positive label set, so
        // -6 and +6 give the same fill.
        if (meterType == MeterDisplayType.BiDirectional && dbLevel < 0.0) // for bi-directional, both side have the same scale.
        {
            dbLevel = -1.0 * dbLevel;
        }

        double retval;

        var lastIndex = labels.Length - 1;
        var index = Array.BinarySearch(labels, dbLevel);
        if (index < 0)
        {
            // we didn't find it and it lies below the lowest label
            if (index == -1)
            {
                // Levels below the lowest label clamp to empty.
                retval = 0.0;
            }
            else
            {
                // Compensate for the fact that using negative values would allow for entry not found to be determined, so the boundary is crossed when no modification is necessary
                index = ~index;
                index -= 1;

                // Levels above the highest label clamp to full.
                if (index == lastIndex)
                {
                    retval = 1.0;
                }
                else
                {
                    // note that index is used to locate the slot of the low end of the label that surrounds dbLevel. 
                    var lowLabel = labels[index];
                    var hiLabel = labels[index + 1];

                    // This allows Labels to be used as actual gradient points (allowing colors to transition at these labels)
                    retval = (index + ((dbLevel - lowLabel) / (hiLabel - lowLabel))) / lastIndex;
                }
            }
        }
        else
        {
            // An exact label hit gives index / gaps. For example, -6 on SignalSmall gives 5/7.
            retval = index / ((double)lastIndex);
        }

        // Gain reduction meters fill from the top, so the fraction is flipped after it has been
        // computed on the ascending label scale.
        if (IsInverted(meterType))
            return 1.0 - retval;

        return retval;
    }

    /// <summary>
    /// Returns a bool indicating if the meter type uses an inverted display (meters show less with higher values)
    /// </summary>
    public static bool IsInverted(this MeterDisplayType meterType)
    {
        // Any new gain reduction meter type must be added here, or its fill will not be flipped.
        return meterType == MeterDisplayType.CompressorLarge || meterType == MeterDisplayType.CompressorSmall || meterType == MeterDisplayType.CompressorSmallRangeWithBroadcastSignalResolution
               || meterType == MeterDisplayType.BusComp
               || meterType == MeterDisplayType.GenericGainReductionNeedle
               || meterType == MeterDisplayType.PrimarySourceExpanderGainReduction;
    }

    /// <summary>
    /// This is the inverse of GetMeterFill for non-inverted types: it maps a fill fraction in [0,
    /// 1] back to dB by interpolating between labels. It does not apply the inversion or the
    /// bidirectional mirroring. A fraction outside [0, 1] indexes outside the label array.
    /// </summary>
    public static double GetDb(double signalLevelProp, MeterDisplayType meterType)
    {
        var labels = Labels(meterType);
        var length = labels.Length;
        var loIndex = (int)Math.Floor(signalLevelProp * (length - 1));
        // A fraction of exactly 1.0 lands on the last label and has no next label to interpolate
        // towards.
        if (loIndex == length - 1)
        {
            return labels[loIndex];
        }
            
        var loVal = labels[loIndex];
        var hiVal = labels[loIndex + 1];
        // Example on SignalSmall: a fraction of 0.5 gives 3.5 over 7 gaps, so loIndex is 3 (-18).
        // The result is -18 + 6 * 0.5 = -15.
        return loVal + (hiVal - loVal) * ((signalLevelProp * (length - 1)) - loIndex);
    }

    /// <summary>
    /// returns array of meter table scale values that correlate to pixel values.
    /// Do not modify the returned array.
    /// </summary>
    public static double[] Labels(MeterDisplayType meterDisplayType)
    {
        switch (meterDisplayType)
        {
            case MeterDisplayType.SignalSmall:
                return signalSmallLabels;

            case MeterDisplayType.SignalLarge:
                return signalLargeLabels;

            // The overview meter shares the small signal labels, and GetScaledDeltaDb likewise
            // uses the small signal change points for it.
            case MeterDisplayType.SignalOverview:
                return signalSmallLabels;

            case MeterDisplayType.CompressorLarge:
                return compressorLargeLabels;

            case MeterDisplayType.CompressorSmall:
                return compressorSmallLabels;

            case MeterDisplayType.SignalOverloadable:
                return signalOverloadableLabels;

            case MeterDisplayType.BiDirectional:
                return biDirectionalLabels;

            case MeterDisplayType.Spl:
                return splLabels;

            case MeterDisplayType.SplFs:
                return splFsLabels;

            case MeterDisplayType.AutoGain:
                return autoGainLabels;

            case MeterDisplayType.PhaseScopeSignal:
                return phaseScopeSignalLabels;

            case MeterDisplayType.BroadcastSignal:
                return broadcastSignalLabels;
            case MeterDisplayType.BlitsProgressBar:
                return blitsProgressBarSignalLabels;

            case MeterDisplayType.PathAutoMix:
                return s_pathAutoMixLabels;

            case MeterDisplayType.CompressorSmallRangeWithBroadcastSignalResolution:
                return s_compSmallRngBcSignalResLabels;

            case MeterDisplayType.LoudnessPlus9:
                return s_loudnessPlus9Labels;

            case MeterDisplayType.LoudnessPlus18:
                return s_loudnessPlus18Labels;
                   
            case MeterDisplayType.TruePeak:
                return s_truePeakLabels;
                    
            case MeterDisplayType.BbcPpm:
                return s_bbcPpmLabels;
                    
            case MeterDisplayType.BusComp:
                return s_busCompLabels;
                    
            case MeterDisplayType.GenericGainReductionNeedle:
                return s_genericGainReductionNeedleLabels;
                    
            case MeterDisplayType.PrimarySourceExpanderLevel:
                return s_primarySourceExpanderLevelLabels;
                    
            case MeterDisplayType.PrimarySourceExpanderDuckLevel:
                return s_primarySourceExpanderDuckLevelLabels;
                    
            case MeterDisplayType.PrimarySourceExpanderGainReduction:
                return s_primarySourceExpanderGainReductionLabels;

            default:
                return null;
        }
    }
    /// <summary>
    /// returns the minimum level value displayed on a particular type of meter
    /// </summary>
    public static double MinScaleVal(MeterDisplayType meterDisplayType)
    {
        // This throws for any type that has no labels.
        var labels = Labels(meterDisplayType);
            
        return labels[0];
    }

    /// <summary>
    /// returns the maximum level value displayed on a particular type of meter
    /// </summary>
    public static double MaxScaleVal(MeterDisplayType meterDisplayType)
    {
        var labels = Labels(meterDisplayType);
            
        return labels[labels.Length - 1];     // return last Value (the max)
    }

    /// <summary>
    /// for debugging
    /// </summary>
    public static string ScaleValuesAndLevelsAsString(MeterDisplayType meterDisplayType)
    {
        string retval = "";
        double[] labels = Labels(meterDisplayType);
            
        for (int i = 0; i < labels.Length; i ++)
        {
            retval = retval + labels[i].ToString() + ":" + GetMeterFill(labels[i], meterDisplayType).ToString();  
            if (i < labels.Length - 1)
            {
                retval += '|';
            }
        }
        return retval;
    }

    /// <summary>
    /// This mirrors the selection in GetScaledDeltaDb, except that unlisted types fall back to the
    /// small signal table instead of reporting that they have none.
    /// </summary>
    public static string ChangePointsAsString(MeterDisplayType meterDisplayType)
    {
        string retval = "";
        double[] changePoints;
        switch (meterDisplayType)
        {
            case MeterDisplayType.SignalSmall:
                changePoints = signalSmallScaleChangePoints;
                break;
            case MeterDisplayType.SignalLarge:
                changePoints = signalLargeScaleChangePoints;
                break;
            case MeterDisplayType.SignalOverloadable:
                changePoints = signalOverloadableScaleChangePoints;
                break;
            case MeterDisplayType.SignalOverview:
                changePoints = signalSmallScaleChangePoints;
                break;
            case MeterDisplayType.PhaseScopeSignal:
                changePoints = phaseScopeSignalScaleChangePoints;
                break;
            case MeterDisplayType.BroadcastSignal:
                changePoints = broadcastSignalChangePoints;
                break;
            case MeterDisplayType.TruePeak:
                changePoints = s_truePeakChangePoints;
                break;
            default:
                changePoints = signalSmallScaleChangePoints;
                break;
        }

        for (int i = 0; i < changePoints.Length; i++)
        {
            retval = retval + changePoints[i].ToString();
            if (i < changePoints.Length - 1)
            {
                retval += '|';
            }
        }
        return retval;
    }

    /// <summary>
    /// This must stay in step with the selection in ChangePointsAsString so that the two strings
    /// line up index for index.
    /// </summary>
    public static string DeltaScalesAsString(MeterDisplayType meterDisplayType)
    {
        string retval = "";
        double[] deltaScales;
        switch (meterDisplayType)
        {
            case MeterDisplayType.SignalSmall:
                deltaScales = signalSmallDeltaScales;
                break;
            case MeterDisplayType.SignalLarge:
                deltaScales = signalLargeDeltaScales;
                break;
            case MeterDisplayType.SignalOverloadable:
                deltaScales = signalOverloadableDeltaScales;
                break;
            case MeterDisplayType.SignalOverview:
                deltaScales = signalSmallDeltaScales;
                break;
            case MeterDisplayType.PhaseScopeSignal:
                deltaScales = phaseScopeSignalDeltaScales;
                break;
            case MeterDisplayType.BroadcastSignal:
                deltaScales = broadcastSignalDeltaScales;
                break;
            case MeterDisplayType.TruePeak:
                deltaScales = s_truePeakDeltaScales;
                break;
            default:
                deltaScales = signalSmallDeltaScales;
                break;
        }

        for (int i = 0; i < deltaScales.Length; i++)
        {
            retval = retval + deltaScales[i].ToString();
            if (i < deltaScales.Length - 1)
            {
                retval += '|';
            }
        }
        return retval;
    }

    /// <summary>
    /// A small meter table display's label:  The list of meter labels (in db) to be displayed on the panel label
    /// </summary>
    static readonly double[] signalSmallLabels = { -42, -36, -24, -18, -12, -6, -3, 0 };
    /// <summary>
    /// The change points must stay a sorted subset of the dB range, and their count must equal the
    /// count of delta scales on the next line.
    /// </summary>
    static readonly double[] signalSmallScaleChangePoints = { -42, -36, -24, -6 };
    static readonly double[] signalSmallDeltaScales = { 0.5, 1.0, 0.5, 0.25 };

    /// <summary>
    /// A large meter table display's label:  The list of meter labels (in db) to be displayed on the panel label
    /// </summary>
    static readonly double[] signalLargeLabels = { -42, -36, -30, -24, -20, -18, -15, -12, -9, -6, -3, -2, -1, 0};
    /// <summary>
    /// There are five change points paired with five scales. Between -24 and -20 the delta is two
    /// thirds of the base delta.
    /// </summary>
    static readonly double[] signalLargeScaleChangePoints = { -42, -24, -20, -18, -3 };
    static readonly double[] signalLargeDeltaScales = { 3.0 / 3.0, 2.0 / 3.0, 1.0 / 3.0, 3.0 / 6.0, 1.0 / 6.0 };

    // Overloadable Signal
    static readonly double[] signalOverloadableLabels = { -42, -36, -24, -18, -12, -6, -3, 0, 3, 6 };
    static readonly double[] signalOverloadableScaleChangePoints = { -42, -36, -24, -6 };
    static readonly double[] signalOverloadableDeltaScales = { 0.5, 1.0, 0.5, 0.25 };

    /// <summary>
    /// A small meter table display's label:  The list of meter labels (in db) to be displayed on the panel label
    /// </summary>
    static readonly double[] compressorSmallLabels = { -24, -18, -12, -6, -3, 0 };

    /// <summary>
    /// A large meter table display's label:  The list of meter labels (in db) to be displayed on the panel label
    /// </summary>
    static readonly double[] compressorLargeLabels = {-24, -20, -18, -15, -12, -9, -6, -3, -2, -1, 0 };

    /// <summary>
    /// A bi-directional(DIA style) meter table display's label:  The list of meter labels (in db) to be displayed on the panel label
    /// </summary>
    static readonly double[] biDirectionalLabels = { 0, 3, 6, 12, 18, 24 };

    /// <summary>
    /// Spl Meter
    /// </summary>
    static readonly double[] splLabels = { 20, 40, 60, 80, 100, 120, 140 };

    static readonly double[] splFsLabels = { -120, -100, -80, -60, -40, -20, 0 };

    /// <summary>
    /// auto Gain Meter
    /// </summary>
    static readonly double[] autoGainLabels = { -42, -36, -24, -18, -12, -6, -3, 0 };

    // Phase Scope Signal
    static readonly double[] phaseScopeSignalLabels = { -60, -42, -36, -30, -24, -20, -18, -15, -12, -9, -6, -3, -2, -1, 0 };
    static readonly double[] phaseScopeSignalScaleChangePoints = { -60, -42, -24, -20, -18, -3 };
    /// <summary>
    /// These entries pair one to one with the six change points above.
    /// </summary>
    static readonly double[] phaseScopeSignalDeltaScales = { 3.0 / 3.0, 1.0 / 3.0, 2.0 / 9.0, 1.0 / 9.0, 1.0 / 6.0, 1.0 / 18.0 };

    // Broadcast Signal
    static readonly double[] broadcastSignalLabels = { -60, -50, -40, -30, -18, -12, -6, -3, 0 };
    static readonly double[] broadcastSignalChangePoints = { -60, -30, -18, -6 };
    /// <summary>
    /// Below -30 the broadcast delta is 5/6 of the base delta. From -30 to -18 it is the full base
    /// delta.
    /// </summary>
    static readonly double[] broadcastSignalDeltaScales = { 5.0 / 6.0, 1.0, 1.0 / 2.0 , 0.25 };

    // BLITS progress bar
    static readonly double[] blitsProgressBarSignalLabels = { -60, -50, -40, -30, -18, -12, -6, -3, 0 };

    // Auto Mix
    static readonly double[] s_pathAutoMixLabels = { -18, -12, -6, -3, 0};

    // CompressorSmall - with Range matching Broadcast and Signal (9.0.4.55263)
    static readonly double[] s_compSmallRngBcSignalResLabels = { -24, -18, -15, -12, -9, -6, -4.5, -3, -1.5,  0};

    // LoudnessPlus9 - (6.0.9.51186)
    static readonly double[] s_loudnessPlus9Labels = { -45.0, -42.0, -39.0, -36.0, -32.0, -28.0, -23.0, -18.0, -15.0, -12.0, -9.0, -6.0, -3.0, 0.0, 3.0, 6.0, 9.0 };
        
    // LoudnessPlus18 - (6.0.9.51186)
    static readonly double[] s_loudnessPlus18Labels = { -38.0, -36.0, -34.0, -32.0, -30.0, -28.0, -25.5, -23.0, -20.5, -18.0, -16.5, -15.0,
        -13.5, -12.0, -10.5, -9.0, -7.5, -6.0, -4.5, -3.0, -1.5, 0.0, 1.5, 3.0, 4.5, 6.0, 7.5, 9.0, 10.5, 12.0, 13.5, 15.0, 16.5, 18.0 };

    // BbcPpm - (6.3.9.61266)
    static readonly double[] s_bbcPpmLabels = { -44.702701, -30.0, -26.0, -22.0, -18.0, -14.0, -10.0,   -6.0,   5.027026 };

    // BusComp(9.0.4.55263)
    static readonly double[] s_busCompLabels = { -24.0, -20.0, -16.0, -12.0, -8.0, -4.0, 0.0 };

    // True Peak(7.1.9.53151)
    static readonly double[] s_truePeakLabels = { -60, -50, -40, -38, -36, -32, -28, -24.5, -21, -18, -15, -12, -9, -6, -3, 0, 3 };
    /// <summary>
    /// The true peak change points start at the bottom label, so every level on the scale receives
    /// an explicit scale.
    /// </summary>
    static readonly double[] s_truePeakChangePoints = { -60, -40, -36, -28, -21 };
    static readonly double[] s_truePeakDeltaScales = { 1.0, 0.2, 0.4, 0.35, 0.3 };

    // Generic GainReduction - (9.0.4.55239)
    static readonly double[] s_genericGainReductionNeedleLabels = { -32.0, -18.0, -12.0, -8.0, -4.0, -2.0, 0.0 };

    // Primary Source Expander
    static readonly double[] s_primarySourceExpanderLevelLabels = { -42.0, -36.0, -30.0, -24.0, -18.0, -12.0, -6.0, 0.0 };
    static readonly double[] s_primarySourceExpanderDuckLevelLabels = { -42.0, -36.0, -30.0, -24.0, -18.0, -12.0, -6.0, 0.0, 6.0, 12.0 };
    static readonly double[] s_primarySourceExpanderGainReductionLabels = { -42.0, -36.0, -30.0, -24.0, -18.0, -12.0, -6.0, 0.0 };
}
