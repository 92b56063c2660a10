/*
 * Converts between a fader's control position and a gain value through a piecewise-linear table,
 * in both directions. A nested config object holds parallel gain and reference-point arrays. The
 * constructor rescales the reference points into the caller's control-position range, and both
 * conversions share one routine that does a binary search and then interpolates between the two
 * arrays. UseMe gates both construction and law selection: a law applies only to real-valued
 * parameters whose travel limits exactly equal the config's MinValue and MaxValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// classes that Inherit from this class handle the different ways PRIRORA fader motor knobs translate the circle into a (non-linear) volume curve.
    /// </summary>
    public abstract class FaderGainLaw : ILaw
    {
        private readonly FaderLawConfigData m_lawConfigData;
        /// <summary>
        /// Reference points rescaled into control positions, index-aligned with GainValues so Scale
        /// can search either array and read the other.
        /// </summary>
        private readonly double[] m_controlPoints;
        private readonly double m_minControlPos;
        private readonly double m_maxControlPos;

        /// <summary>
        /// test whether passed prepareEventArgs is desired by this law type
        /// </summary>
        protected static bool UseMe(FaderLawConfigData configData, PrepareEventArgs prepareEventArgs)
        {
            // Args that are not RealPrepareEventArgs fail the pattern match and yield false. The
            // travel limits are compared with exact double equality.
            return prepareEventArgs is RealPrepareEventArgs realPrepareEventArgs &&
                   realPrepareEventArgs.DisplayAs == DisplayAs.SetRealParameterValues &&
                   realPrepareEventArgs.TravelMin == configData.MinValue &&
                   realPrepareEventArgs.TravelMax == configData.MaxValue;
        }
        /// <summary>
        /// Construct a new FaderGainLaw.
        /// </summary>
        /// <exception cref="ArgumentException">If the configData does not match the provided prepareEventArgs</exception>
        protected FaderGainLaw(FaderLawConfigData configData, RealPrepareEventArgs prepareEventArgs, double maxControlPosition, double minControlPosition)
        {
            // The check runs before any field is set, so a mismatched config never produces a
            // half-built law.
            if (!UseMe(configData, prepareEventArgs))
            {
                throw new ArgumentException("Function's prepareEventArgs incompatible with FaderGainLaw");
            }
            m_lawConfigData = configData;
            m_controlPoints = new double[m_lawConfigData.NumPoints];
            m_minControlPos = minControlPosition;
            m_maxControlPos = maxControlPosition;

            // Example: with MinRefPosition 0, a last ref point of 100 and controls from 0 to 1000,
            // the ratio is 10, so ref point 25 becomes control point 250.
            double controlPosRatio = (m_maxControlPos - m_minControlPos) / m_lawConfigData.RefRange;
            for (int i = 0; i < m_lawConfigData.NumPoints; i++)
            {
                m_controlPoints[i] = (m_lawConfigData.RefPoints[i] - m_lawConfigData.MinRefPosition) * controlPosRatio + m_minControlPos;
            }
        }

        bool ILaw.UseMe(PrepareEventArgs prepareEventArgs)
        {
            return UseMe(m_lawConfigData, prepareEventArgs);
        }
        static double LinearScale(double inputValue, double minInputValue, double maxInputValue, double minOutputValue, double maxOutputValue)
        {
            var pct = (inputValue - minInputValue) / (maxInputValue - minInputValue);
            return minOutputValue + pct * (maxOutputValue - minOutputValue);
        }

        private double Scale(double inputValue, double[] inputValues, double[] outputValues)
        {
            int minIndex = m_lawConfigData.MinIndex;
            int maxIndex = m_lawConfigData.MaxIndex;
            // Array.BinarySearch needs ascending input, so the control points and GainValues must
            // both be sorted ascending for either direction to work.
            int inputValueIndex = Array.BinarySearch(inputValues, inputValue);
            if (inputValueIndex < 0) //exact match not found?
            {
                // returned the bitwise complement of the index of the next larger value
                inputValueIndex = ~inputValueIndex;
                if (inputValueIndex <= 0) return outputValues[minIndex]; //inputValue was lower than our lowest value
                // A complement equal to NumPoints means the input is above every entry, so the
                // result clamps to the last output.
                if (inputValueIndex > maxIndex) return outputValues[maxIndex];  // inputValue was higher than our highest value
                // Example: an input of 15 between entries 10 and 20, whose outputs are -20 and
                // -10, gives pct 0.5 and a result of -15.
                return LinearScale(inputValue, inputValues[inputValueIndex - 1], inputValues[inputValueIndex], outputValues[inputValueIndex - 1], outputValues[inputValueIndex]);
            }
            return outputValues[inputValueIndex];
        }
        public double ControlToFunction(double controlPosition)
        {
            int minIndex = m_lawConfigData.MinIndex;
            double minValue = m_lawConfigData.MinValue;
            double maxValue = m_lawConfigData.MaxValue;
            // Below the first control point, or exactly at the minimum position, the result is the
            // fixed MinValue of -10000 rather than the table's first gain.
            if (controlPosition < m_controlPoints[minIndex] || controlPosition == m_minControlPos) return minValue;
            if (controlPosition >= m_maxControlPos) return maxValue;
            return Scale(controlPosition, m_controlPoints, m_lawConfigData.GainValues);
        }

        public double FunctionToControl(double functionValue)
        {
            // Values below the first gain snap to the minimum position. Values above the last gain
            // are clamped inside Scale to the last control point.
            if (functionValue < m_lawConfigData.MinScaledValue) return m_minControlPos;
            return Scale(functionValue, m_lawConfigData.GainValues, m_controlPoints);
        }
        protected class FaderLawConfigData
        {
            public double[] GainValues { get; }
            public double OffZoneSize { get; }
            public double MinRefPosition { get; }
            public IReadOnlyList<double> RefPoints { get; }
            public int NumPoints { get; }
            public int MinIndex => 0;
            public int MaxIndex { get; }
            public double RefRange { get; }
            /// <summary>
            /// UseMe requires TravelMin to equal this constant, so this law is chosen only for
            /// parameters whose travel starts at -10000.
            /// </summary>
            public double MinValue => -10000.0;
            public double MaxValue { get; }
            public double MinScaledValue { get; }

            public FaderLawConfigData(double[] gainValues, double[] refPoints, double offZoneSize, double minRefPosition)
            {
                // Equal lengths keep the two arrays index-aligned. Empty arrays pass this check,
                // but then MaxIndex is -1 and the indexing below throws.
                PriroraAssert.Assert(gainValues.Length == refPoints.Length);
                GainValues = gainValues;
                RefPoints = refPoints;
                OffZoneSize = offZoneSize;
                MinRefPosition = minRefPosition;
                NumPoints = GainValues.Length;
                MaxIndex = NumPoints - 1;
                // The range is measured from MinRefPosition, not from the first ref point, so a
                // first point above MinRefPosition maps above the minimum control position.
                RefRange = RefPoints[MaxIndex] - MinRefPosition;
                MaxValue = GainValues[MaxIndex];
                MinScaledValue = GainValues[MinIndex];
            }
        }
    }
}
