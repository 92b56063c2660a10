using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// The fader gain table for a function that sets a gain from off (-10000) up to +10 dB. The
    /// reference points are millimetres of a 100 mm fader; the first offZoneSize millimetres of
    /// travel below the first point are off.
    /// </summary>
    public class StandardFaderGainLaw : FaderGainLaw
    {
        private static readonly double[] s_gainValues = { -60, -50, -40, -30, -20, -10, -5, 0, 5, 10 };
        private static readonly double[] s_refPoints = { 2, 8, 15, 25, 37, 52, 62, 73, 86, 100 };

        public StandardFaderGainLaw(RealPrepareEventArgs prepareEventArgs, double maxControlPosition, double minControlPosition, double offZoneSize)
            : base(MakeConfigData(offZoneSize), prepareEventArgs, maxControlPosition, minControlPosition)
        {
        }

        public static bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            return UseMe(MakeConfigData(0), prepareEventArgs);
        }

        private static FaderLawConfigData MakeConfigData(double offZoneSize)
        {
            return new FaderLawConfigData(s_gainValues, s_refPoints, offZoneSize, s_refPoints[0] - offZoneSize);
        }
    }
}
