using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// Picks the law for a function from its prepare args.
    /// </summary>
    public static class LawBuilder
    {
        /// <summary>
        /// The fader gain law where the function asks for one (and useFaderGainLaw allows it), the
        /// spacemap laws where the DisplayAs names them, else a straight line over the travel.
        /// Null when the args are not real prepare args, as there is no travel to map.
        /// </summary>
        public static ILaw MakeMeALaw(PrepareEventArgs prepareEventArgs, double maxControlPosition, double minControlPosition, double offZoneSize, bool useFaderGainLaw = true)
        {
            if (!(prepareEventArgs is RealPrepareEventArgs args))
            {
                return null;
            }
            if (useFaderGainLaw && StandardFaderGainLaw.UseMe(args))
            {
                return new StandardFaderGainLaw(args, maxControlPosition, minControlPosition, offZoneSize);
            }
            if (SpacemapRateLaw.UseMe(args))
            {
                return new SpacemapRateLaw(args, maxControlPosition, minControlPosition);
            }
            if (SpacemapSpreadLaw.UseMe(args))
            {
                return new SpacemapSpreadLaw(args, maxControlPosition, minControlPosition);
            }
            return new LinearLaw(args, maxControlPosition, minControlPosition);
        }
    }
}
