using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// This defines a law that uses a linear range of rates for values outside a particular region
    /// while providing a smaller rate for a defined middle fraction of the full var input range.
    /// The middle is defined by a fraction of the var value range and of the var control position range.
    /// This defines the PRIRORA Rendition Spacemap Rate law,  larger portion of the knob's range will be used to control a
    /// smaller portion of the variable's value range
    /// This law has no parameters. 
    /// </summary>
    public class SpacemapRateLaw : ILaw
    {
        private const double MiddleSectionValueRangeFraction = 0.1;
        private const double MiddleSectionPositionRangeFraction = 1.0 / 3.0;

        private readonly double m_minValue;
        private readonly double m_maxValue;
        private readonly double m_middleSectionMinValue;
        private readonly double m_middleSectionMaxValue;
        private readonly double m_maxPosition;
        private readonly double m_minPosition;
        private readonly double m_middleSectionMaxPosition;
        private readonly double m_middleSectionMinPosition;

        public SpacemapRateLaw(RealPrepareEventArgs args, double maxPosition, double minPosition)
        {
            m_maxValue = args.TravelMax;
            m_minValue = args.TravelMin;
            m_minPosition = minPosition;
            m_maxPosition = maxPosition;
            // The middle value band spans 10% of the value range, centred; e.g. 0..100 gives
            // 45..55.
            m_middleSectionMinValue = GetSubRangeMin(m_minValue, m_maxValue, MiddleSectionValueRangeFraction);
            m_middleSectionMaxValue = GetSubRangeMax(m_minValue, m_maxValue, MiddleSectionValueRangeFraction);
            // The middle position band spans the central third of the knob; e.g. 0..300 gives
            // 100..200, so a third of the travel covers a tenth of the values.
            m_middleSectionMinPosition = GetSubRangeMin(m_minPosition, m_maxPosition, MiddleSectionPositionRangeFraction);
            m_middleSectionMaxPosition = GetSubRangeMax(m_minPosition, m_maxPosition, MiddleSectionPositionRangeFraction);
        }

        public double ControlToFunction(double controlPosition)
        {
            // Each segment's ends meet the next, so the curve stays continuous across the
            // boundaries.
            if (controlPosition < m_middleSectionMinPosition)
            {
                return PositionConverter.LinearScale(controlPosition, m_minPosition, m_middleSectionMinPosition, m_minValue, m_middleSectionMinValue);
            }
            if (controlPosition < m_middleSectionMaxPosition)
            {
                return PositionConverter.LinearScale(controlPosition, m_middleSectionMinPosition, m_middleSectionMaxPosition, m_middleSectionMinValue, m_middleSectionMaxValue);
            }
            // Positions beyond maxPosition are extrapolated, not clamped.
            return PositionConverter.LinearScale(controlPosition, m_middleSectionMaxPosition, m_maxPosition, m_middleSectionMaxValue, m_maxValue);
        }

        public double FunctionToControl(double functionValue)
        {
            // Mirror of ControlToFunction with the same boundaries, so the two convert exactly
            // into each other.
            if (functionValue < m_middleSectionMinValue)
            {
                return PositionConverter.LinearScale(functionValue, m_minValue, m_middleSectionMinValue, m_minPosition, m_middleSectionMinPosition);
            }
            if (functionValue < m_middleSectionMaxValue)
            {
                return PositionConverter.LinearScale(functionValue, m_middleSectionMinValue, m_middleSectionMaxValue, m_middleSectionMinPosition, m_middleSectionMaxPosition);
            }
            return PositionConverter.LinearScale(functionValue, m_middleSectionMaxValue, m_maxValue, m_middleSectionMaxPosition, m_maxPosition);
        }

        /// <summary>
        /// Lower edge of a centred sub-range covering fractionOfRange of the whole; e.g. min 0, max
        /// 100, fraction 0.1 gives 50 - 5 = 45.
        /// </summary>
        private double GetSubRangeMin(double min, double max, double fractionOfRange)
        {
            double halfRange = (max - min) / 2.0;
            return (halfRange - (halfRange * fractionOfRange)) + min;
        }

        /// <summary>
        /// Upper edge of the same centred sub-range; e.g. min 0, max 100, fraction 0.1 gives 50 + 5
        /// = 55.
        /// </summary>
        private double GetSubRangeMax(double min, double max, double fractionOfRange)
        {
            double halfRange = (max - min) / 2.0;
            return (halfRange + (halfRange * fractionOfRange)) + min;
        }

        public static bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            return prepareEventArgs.DisplayAs == DisplayAs.SpacemapRate;
        }

        bool ILaw.UseMe(PrepareEventArgs prepareEventArgs)
        {
            return UseMe(prepareEventArgs);
        }
    }
}
