/*
 * Translates a knob's function values to display values and back, using one straight line between
 * a min and a max map point, or two lines that meet at an optional mid point. AssignerAction turns
 * incoming real values from display units into function units before the base class handles them.
 * Values leaving through ConvertToOutput and GetLinkedInputValue, and the travel and scale limits
 * in CollatePrepareData, are turned from function units into display units. The constructor checks
 * the points and records whether display values fall as function values rise. That flag decides
 * which limits swap and which segment a display value belongs to.
 */
using System;
using JetBrains.Annotations;
using PRIRORA.NetworkTypes;

using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A generic assigner function for a Knob (axis assigner), whose function's output value is mapped to a range of display values (displayed on an LCD, for example).
    /// If the function value is mapped to more than one display value, there is a middle mapping as well - eg middle function value is 0 - minus degrees = 010, 0 degrees = 0.0, plus degrees = 0.9
    /// </summary>
    public class MappedRangeKnobGenericAssignerFunction : KnobGenericAssignerFunction
    {
        /// <summary>
        /// One map point: a function value paired with the display value it is shown as; both are
        /// fixed at construction.
        /// </summary>
        [UsedImplicitly]
        public class MappedValue
        {
            public double FuncVal { get; }
            public double DispVal { get; }

            public MappedValue(double funcVal, double dispVal)
            {
                FuncVal = funcVal;
                DispVal = dispVal;
            }
        }

        /// <summary>
        /// Builds the FunctionId from name, regularity, regular and index and hands everything else
        /// on unchanged.
        /// </summary>
        public MappedRangeKnobGenericAssignerFunction([NotNull] string name, AssignerRegularity regularity, int regular, int index,
            DisplayAs displayAs, [NotNull, ItemCanBeNull] string[]legends,
            [NotNull] RealGenericFunction genFunc,
            [NotNull] MappedValue funcMinMapPoint,
            [NotNull] MappedValue funcMaxMapPoint,
            MappedValue funcMidMapPoint = null,
            bool inverted = false,
            ScaleType scale = ScaleType.Cliffs,
            double accelerateBelow = Double.NaN,
            double accelerateAbove = Double.NaN,
            double travelMultiplier = 1.0,
            DisplayUnits displayUnits = DisplayUnits.NoUnits,
            LinkBehaviour linkingBehaviour = LinkBehaviour.Auto,
            bool infiniteRotation = false) :
            this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc, funcMinMapPoint, funcMaxMapPoint, funcMidMapPoint, inverted,
                scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits, linkingBehaviour, infiniteRotation)
        {
        }


        public MappedRangeKnobGenericAssignerFunction([NotNull] FunctionId functionId,
            DisplayAs displayAs, [NotNull, ItemCanBeNull] string[] legends,
            [NotNull] RealGenericFunction genFunc,
            [NotNull] MappedValue funcMinMapPoint,
            [NotNull] MappedValue funcMaxMapPoint,
            MappedValue funcMidMapPoint = null,
            bool inverted = false,
            ScaleType scale = ScaleType.Cliffs,
            double accelerateBelow = Double.NaN,
            double accelerateAbove = Double.NaN,
            double travelMultiplier = 1.0,
            DisplayUnits displayUnits = DisplayUnits.NoUnits,
            LinkBehaviour linkingBehaviour = LinkBehaviour.Auto,
            bool infiniteRotation = false)
            : base(functionId, displayAs, legends, genFunc, inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits, linkingBehaviour, infiniteRotation)
        {
            // With a mid point, its function value must lie between the min and max function
            // values inclusive, which also forces min FuncVal <= max FuncVal; without a mid point
            // no order is checked.
            PriroraAssert.Assert(funcMidMapPoint == null || (funcMinMapPoint.FuncVal <= funcMidMapPoint.FuncVal && funcMidMapPoint.FuncVal <= funcMaxMapPoint.FuncVal), $"The mid function value must be between the min and max function values");
            // Display values may rise or fall from min to max, so the mid display value is
            // accepted between them in either direction.
            PriroraAssert.Assert(funcMidMapPoint == null ||
                             (
                                (funcMinMapPoint.DispVal <= funcMidMapPoint.DispVal && funcMidMapPoint.DispVal <= funcMaxMapPoint.DispVal) ||
                                (funcMaxMapPoint.DispVal <= funcMidMapPoint.DispVal && funcMidMapPoint.DispVal <= funcMinMapPoint.DispVal)
                             ),
                             $"Bad mapped value range - the mapped mid value must be between the mapped min and mapped max");
            // Equal end values in any segment would make the divisor in GetYOnLine zero, in one
            // conversion direction or the other; the min and max points are compared, and so is
            // each of them against the mid point when there is one.
            PriroraAssert.Assert(!(funcMinMapPoint.FuncVal.Equals(funcMaxMapPoint.FuncVal)
                               || funcMinMapPoint.DispVal.Equals(funcMaxMapPoint.DispVal)
                               || (funcMidMapPoint != null && (funcMinMapPoint.FuncVal.Equals(funcMidMapPoint.FuncVal) 
                               || funcMidMapPoint.FuncVal.Equals(funcMaxMapPoint.FuncVal) ||
                               funcMinMapPoint.DispVal.Equals(funcMidMapPoint.DispVal) ||
                               funcMidMapPoint.DispVal.Equals(funcMaxMapPoint.DispVal)
                               ))), "Function and display values should be unique (or else we'll get a divide by zero trying to convert them)");
            m_funcMinMapPoint = funcMinMapPoint;
            m_funcMaxMapPoint = funcMaxMapPoint;
            m_funcMidMapPoint = funcMidMapPoint;
            // Example: min (0, 10) and max (100, 0) give true, because the display value falls as
            // the function value rises.
            m_rangeInverted = m_funcMaxMapPoint.DispVal < m_funcMinMapPoint.DispVal;
        }

        


        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            // Incoming values are in display units; only real values are converted to function
            // units, and any other kind goes to the base unchanged.
            if (linkedRawInputVal is RealValueEventArgs rVal)
            {
                var newVal = ConvertDisplayToFunctionValue(rVal.RealValue);
                linkedRawInputVal = RealValueEventArgs.GetRealValueEventArgs(newVal);
            } 
            return base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
        }




        [NotNull]
        public override ValueEventArgs ConvertToOutput([NotNull] ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, [NotNull] ValueEventArgs currentVal)
        {
            // The base produces function units; a display variant has both its real and effective
            // values converted, and a non-real result is returned as it is.
            var genVal = base.ConvertToOutput(currentDisplayVal, currentUngroupedVal, currentVal);
            if (genVal is RealValueEventArgs r)
            {
                if (genVal is DisplayRealValueEventArgs d)
                {
                    genVal = DisplayRealValueEventArgs.GetDisplayRealValueEventArgs(
                        ConvertFunctionToDisplayValue(d.RealValue), 
                        ConvertFunctionToDisplayValue(d.EffectiveValue));
                }
                else genVal = RealValueEventArgs.GetRealValueEventArgs(ConvertFunctionToDisplayValue(r.RealValue));
            }
            return genVal;
        }
        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue,
            ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue,
            ValueEventArgs rawInputValue)
        {
            // The value passed to linked functions is re-expressed in display units when it is
            // real.
            var genVal = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue,
                rawInputValue);

            if (genVal is RealValueEventArgs r)
            {
                genVal = RealValueEventArgs.GetRealValueEventArgs(ConvertFunctionToDisplayValue(r.RealValue));
            }
            return genVal;
        }

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();

            // Converting the ends one by one would give Min > Max in display units when the range
            // is inverted, so the source ends are swapped first. Example: travel 0..100 with min
            // (0, 10) and max (100, 0) gives TravelMin = convert(100) = 0 and TravelMax =
            // convert(0) = 10.
            if (PrepareData is RealPrepareEventArgs d)
            {
                var travelMin = ConvertFunctionToDisplayValue(m_rangeInverted ? d.TravelMax : d.TravelMin);
                var travelMax = ConvertFunctionToDisplayValue(m_rangeInverted ? d.TravelMin : d.TravelMax);
                var scaleMin = ConvertFunctionToDisplayValue(m_rangeInverted ? d.ScaledMax : d.ScaledMin);
                var scaleMax = ConvertFunctionToDisplayValue(m_rangeInverted ? d.ScaledMin : d.ScaledMax);
                // All four values are computed before any field is written, so that writing
                // TravelMin cannot change the value later read for TravelMax.
                d.TravelMin = travelMin;
                d.TravelMax = travelMax;
                d.ScaledMin = scaleMin;
                d.ScaledMax = scaleMax;
            }
        }

        /// <summary>
        /// Return the value of y at x for a straight line, which passes through (x0,y0) and (x1,y1)
        /// </summary>
        [Pure]
        private double GetYOnLine(double x, double x0, double y0, double x1, double y1)
        {
            // There is no clamping, so x outside [x0, x1] is extrapolated. Example: x = 25 between
            // (0, 10) and (100, 0) gives 10 + (-10 * 25 / 100) = 7.5.
            return y0 + ((y1 - y0)*(x - x0)/(x1 - x0));
        }

        /// <summary>
        /// Convert from function to display value using piece-wise linear interpolation - if mid point is defined there are two segments interlocking
        /// </summary>
        [Pure]
        private double ConvertFunctionToDisplayValue(double funcVal)
        {
            if (m_funcMidMapPoint == null)
            {
                return GetYOnLine(funcVal, m_funcMinMapPoint.FuncVal, m_funcMinMapPoint.DispVal, m_funcMaxMapPoint.FuncVal, m_funcMaxMapPoint.DispVal);
            }
            // Values below the mid use the lower segment, and the mid value and above use the
            // upper one; both segments give the mid DispVal at the mid point, so the curve has no
            // jump.
            if (funcVal < m_funcMidMapPoint.FuncVal)
            {
                return GetYOnLine(funcVal, m_funcMinMapPoint.FuncVal, m_funcMinMapPoint.DispVal, m_funcMidMapPoint.FuncVal, m_funcMidMapPoint.DispVal);
            }
            return GetYOnLine(funcVal, m_funcMidMapPoint.FuncVal, m_funcMidMapPoint.DispVal, m_funcMaxMapPoint.FuncVal, m_funcMaxMapPoint.DispVal);
        }

        /// <summary>
        /// Convert from display to function value using piece-wise linear interpolation - if mid point is defined there are two segments interlocking
        /// </summary>
        [Pure]
        private double ConvertDisplayToFunctionValue(double dispVal)
        {
            if (m_funcMidMapPoint == null)
            {
                return GetYOnLine(dispVal, m_funcMinMapPoint.DispVal, m_funcMinMapPoint.FuncVal, m_funcMaxMapPoint.DispVal, m_funcMaxMapPoint.FuncVal);
            }
            // On the min side of the mid, display values are greater than the mid display value
            // when the range is inverted. Example: min (0, 10), mid (50, 5), max (100, 0) and
            // dispVal 8 use the lower segment, giving 50 * (8 - 10) / (5 - 10) = 20.
            if (m_rangeInverted ? dispVal >= m_funcMidMapPoint.DispVal : dispVal < m_funcMidMapPoint.DispVal)
            {
                return GetYOnLine(dispVal, m_funcMinMapPoint.DispVal, m_funcMinMapPoint.FuncVal, m_funcMidMapPoint.DispVal, m_funcMidMapPoint.FuncVal);
            }
            return GetYOnLine(dispVal, m_funcMidMapPoint.DispVal, m_funcMidMapPoint.FuncVal, m_funcMaxMapPoint.DispVal, m_funcMaxMapPoint.FuncVal);
        }




        private readonly MappedValue m_funcMinMapPoint;
        private readonly MappedValue m_funcMaxMapPoint;
        /// <summary>
        /// Null means one straight segment from min to max.
        /// </summary>
        private readonly MappedValue m_funcMidMapPoint;
        /// <summary>
        /// True when the max point's display value is below the min point's.
        /// </summary>
        private readonly bool m_rangeInverted;
    }
}
