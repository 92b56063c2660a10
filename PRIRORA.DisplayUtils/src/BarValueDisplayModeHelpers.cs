using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// How a bar shows a function, from the function's prepare data.
    /// </summary>
    public static class BarValueDisplayModeHelpers
    {
        /// <summary>
        /// A DAW LED ring is shown LED by LED as a bitfield. A real value whose travel spans zero
        /// (a pan, a cut/boost gain) is drawn from the centre, an inverted one from the right, any
        /// other from the left. Anything else has no bar.
        /// </summary>
        public static BarValueDisplayMode GetBarValueDisplayMode(PrepareEventArgs prepareEventArgs)
        {
            if (prepareEventArgs?.DisplayAs == DisplayAs.DawLedRing)
            {
                return BarValueDisplayMode.Bitfield;
            }
            if (prepareEventArgs is RealPrepareEventArgs realPrepare)
            {
                if (realPrepare.TravelMin < 0 && realPrepare.TravelMax > 0)
                {
                    return BarValueDisplayMode.BarFromCentre;
                }
                return realPrepare.TravelInverted ? BarValueDisplayMode.BarFromRight : BarValueDisplayMode.BarFromLeft;
            }
            return BarValueDisplayMode.Off;
        }
    }
}
