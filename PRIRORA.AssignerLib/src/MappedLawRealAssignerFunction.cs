using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// The Assigner takes control mapping values within (0, 1), and maps that input between 0 and 1 to produceand output, 
    /// both of which will be clamped at 0 and 1. It then takes that output and performs linear interpolation between two
    /// function values: the function min value and the function max value (both set in the constructor).
    /// The function min and max values are then the new input, which is scaled into yet another range with new minimum and
    /// maximum values (also done in the constructor).
    /// An optional toggle for "inverted" will invert the output between the new value range; min becomes max and vice versa.
    /// </summary>
    public abstract class MappedLawRealAssignerFunction : RealAssignerFunction
    {
        /// <summary>
        /// Breakpoints and function values at the breakpoints; null in the plain-range form.
        /// </summary>
        private readonly IReadOnlyList<double> m_mappedControlRefPoints;
        private readonly IReadOnlyList<double> m_mappedFunctionValues;
        private readonly bool m_firstSectionConstantValue;
        private readonly bool m_lastSectionConstantValue;

        /// <summary>
        /// mappedFunctionValues needs at least two entries, and three when a constant section is
        /// asked for, since index 1 or Count-2 is read. Example: values [0, 10, 50, 100] give range
        /// 0..100, and the first constant section is 10.
        /// </summary>
        protected MappedLawRealAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            DisplayAs displayAs, double initialValue, IReadOnlyList<double> mappedControlRefPoints, IReadOnlyList<double> mappedFunctionValues, 
            bool firstSectionConstantValue = default,  bool lastSectionConstantValue = default, 
            double accelerateBelow = Double.NaN, double accelerateAbove = Double.NaN, 
            InputValidity inputValid = InputValidity.Valid, DisplayUnits displayUnits = DisplayUnits.None, 
            LedColourType baseColour = LedColourType.Green, bool inverted = false, double travelMultiplier = 1, 
            ScaleType scaleType = ScaleType.Logarithmic)
            : base(name, regularity, regular, index, displayAs, initialValue, 
                  mappedFunctionValues[0], mappedFunctionValues[mappedFunctionValues.Count - 1], accelerateBelow, 
                  accelerateAbove, 
                  firstSectionConstantValue ? mappedFunctionValues[1] : Double.NaN,
                  lastSectionConstantValue ? mappedFunctionValues[mappedFunctionValues.Count - 2] : Double.NaN, 
                  inputValid, displayUnits, baseColour, inverted, travelMultiplier, scaleType)
        {
            m_mappedControlRefPoints = mappedControlRefPoints;
            m_mappedFunctionValues = mappedFunctionValues;
            m_firstSectionConstantValue = firstSectionConstantValue;
            m_lastSectionConstantValue = lastSectionConstantValue;
        }

        /// <summary>
        /// Plain-range form with no mapping; the mapping fields are nulled and flags cleared.
        /// </summary>
        protected MappedLawRealAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            DisplayAs displayAs, double initialValue, double minValue, double maxValue, double accelerateBelow = Double.NaN,
            double accelerateAbove = Double.NaN, double minScaledValue = Double.NaN, double maxScaledValue = Double.NaN, 
            InputValidity inputValid = InputValidity.Valid, DisplayUnits displayUnits = DisplayUnits.None,
            LedColourType baseColour = LedColourType.Green, bool inverted = false, double travelMultiplier = 1,
            ScaleType scaleType = ScaleType.Logarithmic, double skew = 1)
            : base(name, regularity, regular, index, displayAs, initialValue, minValue, maxValue, accelerateBelow,
                accelerateAbove, minScaledValue, maxScaledValue, inputValid, displayUnits, baseColour, inverted,
                travelMultiplier, scaleType, skew)
        {
            m_mappedControlRefPoints = null;
            m_mappedFunctionValues = null;
            m_firstSectionConstantValue = false;
            m_lastSectionConstantValue = false;
        }

        protected override void CollatePrepareData()
        {
            if (PrepareData == null)
            {
                PrepareData = new MappedLawRealPrepareEventArgs();
            }

            // A hard cast, so existing prepare data of another type throws here.
            var args = (MappedLawRealPrepareEventArgs)PrepareData;

            args.MappedControlRefPoints = m_mappedControlRefPoints;
            args.MappedFunctionValues = m_mappedFunctionValues;
            args.FirstSectionConstantValue = m_firstSectionConstantValue;
            args.LastSectionConstantValue = m_lastSectionConstantValue;

            // Base runs after the mapped fields are set.
            base.CollatePrepareData();
        }
    }
}
