/*
 * Maps a control position onto the function's travel and back along one straight line through
 * PositionConverter.LinearScale, clamping on the function side in both directions.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// A straight line from the function's travel onto the control's positions, turned round when
    /// the travel is inverted. Values outside the travel are clamped to its ends.
    /// </summary>
    public class LinearLaw : ILaw
    {
        private readonly double m_travelMin;
        private readonly double m_travelMax;
        private readonly double m_minPosition;
        private readonly double m_maxPosition;

        public LinearLaw(RealPrepareEventArgs args, double maxPosition, double minPosition)
        {
            m_travelMin = args.TravelMin;
            m_travelMax = args.TravelMax;
            // Inverted travel swaps the position ends: with positions 0..100 and travel 0..10,
            // position 0 gives 10 and position 100 gives 0.
            m_minPosition = args.TravelInverted ? maxPosition : minPosition;
            m_maxPosition = args.TravelInverted ? minPosition : maxPosition;
        }

        public double ControlToFunction(double controlPosition)
        {
            // Clamping after scaling holds positions past the ends at the travel's limits: 120
            // over 0..100 scales to 12 on travel 0..10, then clamps to 10.
            return Clamp(PositionConverter.LinearScale(controlPosition, m_minPosition, m_maxPosition, m_travelMin, m_travelMax), m_travelMin, m_travelMax);
        }

        public double FunctionToControl(double functionValue)
        {
            // Clamping the value first keeps the returned position between the two position ends.
            return PositionConverter.LinearScale(Clamp(functionValue, m_travelMin, m_travelMax), m_travelMin, m_travelMax, m_minPosition, m_maxPosition);
        }

        public static bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            return prepareEventArgs is RealPrepareEventArgs;
        }

        bool ILaw.UseMe(PrepareEventArgs prepareEventArgs)
        {
            return UseMe(prepareEventArgs);
        }

        private static double Clamp(double value, double min, double max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }
}
