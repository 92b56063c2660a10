using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// The value at which a display shows nothing set: zero where the travel spans it (a centred
    /// pan, 0 dB of cut/boost), else the bottom of the travel.
    /// </summary>
    public static class DisplayNullValue
    {
        private static double GetNullPoint(RealPrepareEventArgs prepareEventArgs)
        {
            return prepareEventArgs.TravelMin <= 0 && prepareEventArgs.TravelMax >= 0 ? 0 : prepareEventArgs.TravelMin;
        }

        public static bool RealValueIsAtNullPoint(RealPrepareEventArgs prepareEventArgs, RealValueEventArgs realValueEventArgs)
        {
            return realValueEventArgs.RealValue.ApproximatelyEquals(GetNullPoint(prepareEventArgs));
        }
    }
}
