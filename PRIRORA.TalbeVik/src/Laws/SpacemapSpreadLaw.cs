using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// This defines a law for knobs associated with the range of a single variable though a linear map between
    /// whole knob positions and the rate of change of that variable
    /// The end result is that the knob's position controls a range in the logarithm of the variable value
    /// This law has no parameters.
    /// </summary>
    public class SpacemapSpreadLaw : ILaw
    {
        private readonly double m_valueRange;
        private readonly double m_positionRange;

        public SpacemapSpreadLaw(RealPrepareEventArgs args, double maxPosition, double minPosition)
        {
            m_valueRange = args.TravelMax - args.TravelMin;
            m_positionRange = maxPosition - minPosition;
        }

        public double ControlToFunction(double controlPosition)
        {
            // The +1 and -1 make position 0 give value 0 and a full position range give
            // m_valueRange; e.g. a range of 99 gives 10^(p/range*2) - 1. Positions are measured
            // from 0, not minPosition.
            return Math.Pow(10.0, (controlPosition / m_positionRange) * Math.Log10(m_valueRange + 1.0)) - 1.0;
        }

        public double FunctionToControl(double functionValue)
        {
            // Inverse of ControlToFunction; values at or below -1 give no finite result, and a
            // value range of 0 divides by zero.
            return Math.Log10(functionValue + 1.0) / Math.Log10(m_valueRange + 1.0) * m_positionRange;
        }

        public static bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            return prepareEventArgs.DisplayAs == DisplayAs.SpacemapSpread;
        }

        bool ILaw.UseMe(PrepareEventArgs prepareEventArgs)
        {
            return UseMe(prepareEventArgs);
        }
    }
}
