using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// @class RealGenericFunction
    /// 
    /// @brief Abstract Generic Function class using a double as its core value
    /// 
    /// </summary>
    public abstract class RealGenericFunction : GenericFunction
    {
        private double m_groupedMin;            // only accessible via Min property
        private double m_groupedMax;            // only accessible via Max property
        private double m_minScaledValue;        //!< Minimum scaled value of the function when part of a grouping.
        private double m_maxScaledValue;        //!< Maximum scaled value of the function when part of a grouping.
        private double? m_quantisationSize;     //!< Size of the quantisation.

        /// <summary>
        /// 
        /// @brief Constructor.
        /// 
        /// @param [in] initValue Initial value.
        /// @param [in] groupedMin Minimum value of the function when part of a grouping.
        /// @param [in] groupedMax Maximum value of the function when part of a grouping.
        /// @param [in] minScaledValue Minimum scaled value of the function when part of a grouping.
        /// @param [in] maxScaledValue Maximum scaled value of the function when part of a grouping.
        /// </summary>
        protected RealGenericFunction(RealValueEventArgs initValue,
            double groupedMin, double groupedMax,
            double minScaledValue = Double.NaN, double maxScaledValue = Double.NaN,
            bool excludeFromLinking = false) :
            base(initValue, excludeFromLinking)
        {
            // Only checked by assertion; an out-of-range init value is still stored.
            PriroraAssert.Assert(initValue.RealValue >= groupedMin, "RealGenericFunction: initValue < Min");
            PriroraAssert.Assert(initValue.RealValue <= groupedMax, "RealGenericFunction: initValue > Max");

            m_groupedMin = groupedMin;
            m_groupedMax = groupedMax;
            m_minScaledValue = minScaledValue;
            m_maxScaledValue = maxScaledValue;
        }

        /// <summary>
        /// 
        /// @brief Returns the currently output value of this generic function as a double.
        /// 
        /// </summary>
        /// 
        /// <returns>
        /// A double.
        /// </returns>
        public RealValueEventArgs CurrentRealValue => (RealValueEventArgs) CurrentValue;

        public double GroupedMin => m_groupedMin;
        public double GroupedMax => m_groupedMax;

        /// <summary>
        /// NaN means no scaled range was given, so the grouped range is used; with min 0 and max 10
        /// and no scaled values, MinScaledValue is 0 and MaxScaledValue 10.
        /// </summary>
        public double MinScaledValue => double.IsNaN(m_minScaledValue) ? m_groupedMin : m_minScaledValue;
        public double MaxScaledValue => double.IsNaN(m_maxScaledValue) ? m_groupedMax : m_maxScaledValue;

        protected double? QuantisationSize => m_quantisationSize;

        /// <summary>
        /// 
        /// @brief Sets grouped minimum and maximum values. Also calls PrepareAgain if the resticted value has changed.
        /// 
        /// @param [in] min The grouped minimum of this function.
        /// @param [in] max The grouped maximum of this function.
        /// @param [in] minScaledValue  (Optional) The new minimum scaled value.
        ///                             Specifiying this will update the UI. NaN values will leave it unchanged.
        /// @param [in] maxScaledValue  (Optional) The new maximum scaled value.
        ///                             Specifiying this will update the UI. NaN values will leave it unchanged.
        /// </summary>
        public void SetGroupedMinMax(double min, double max, double? minScaledValue = null, double? maxScaledValue = null)
        {
            m_groupedMin = min;
            m_groupedMax = max;
            
            // A null argument keeps the current scaled limit.
            if (minScaledValue.HasValue)
            {
                m_minScaledValue = minScaledValue.Value;
            }
            if (maxScaledValue.HasValue)
            {
                m_maxScaledValue = maxScaledValue.Value;
            }

            // The displayed value is clamped to the new range to decide whether the output must
            // move.
            var requestedOutput = CurrentDisplayValue as RealValueEventArgs;
            var currentOutput = LimitOutputValue(requestedOutput) as RealValueEventArgs;
            if (requestedOutput == null || currentOutput == null)
            {
                throw new InvalidOperationException("CurrentDisplayValue isn't a RealValueEventArgs. Can't check if it needs limiting.");
            }
            // No need to set the value again if nothing has changed.
            if (currentOutput.RealValue == requestedOutput.RealValue)
            {
                // The value is unchanged by the new limits, so only the UI needs refreshing.
                GenericAssignerFunction.PrepareAgain();
            }
            else
            {
                // If the output value changes then we'll need to PrepareAgain, but we can root the call to
                // SetValue through PrepareAgianNoDisplayValue, to avoid a double update to the GenericFunction's
                // owned assigner Function.

                // We will also re-apply the output value so it maps to a sensible place in the new GF grouping.
                GenericAssignerFunction.PrepareAgainNoDisplay();
                // The display is prepared without a refresh first, so SetValue gives the only
                // update; with a range of 0–5 and a display value of 8, the value set is 5.
                SetValue(LimitOutputValue(CurrentDisplayValue), false, FunctionNewValueOrigin.Unknown);
            }
        }

        /// <summary>
        /// 
        /// @brief Sets the quantisation size. The value will be quantised to a multiple of this. For instance use 1 for
        /// integer values. Use null if you don't want quantisation.
        /// 
        /// </summary>
        /// 
        /// <param name="quantisationSize">  Size of the quantisation. </param>
        /// <param name="noUpdate">          (Optional) Whether to update the assigner GUI. </param>
        public void SetQuantisationSize(double? quantisationSize, bool noUpdate = false)
        {
            m_quantisationSize = quantisationSize;

            // Setting null or passing noUpdate leaves the current value as it is until the next
            // set.
            if (!noUpdate && m_quantisationSize.HasValue)
            {
                ReapplyCurrentValue(FunctionNewValueOrigin.Unknown);
            }
        }

        /// <summary>
        /// 
        /// @brief Restricts a RealGenericFunction value to the grouped minimum and maximum.
        /// 
        /// </summary>
        /// 
        /// <param name="requestedVal">  The requested value. </param>
        /// 
        /// <returns>
        /// value .
        /// </returns>
        protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
        {
            ValueEventArgs restrictedValue;

            var realRequestedVal = requestedVal as RealValueEventArgs;
            if (realRequestedVal == null)
            {
                throw new ArgumentException(
                    "requestedVal isn't a RealValueEventArgs. Can't check if it needs to be restricted.");
            }

            // NaN is replaced by the grouped minimum before quantising, so the function never
            // holds NaN.
            if (Double.IsNaN(realRequestedVal.RealValue))
            {
                // if it's NaN, default to the instance's grouped min value.
                realRequestedVal = new RealValueEventArgs(m_groupedMin);
                PriroraAssert.Assert(false, "RealGenericFunction.RestrictValue received NaN for " + GenericAssignerFunction.Id);
            }

            if (m_quantisationSize != null)
            {
                // Math.Round rounds half to even, so with a step of 1 a value of 2.5 becomes 2 and
                // 3.5 becomes 4; with a step of 0.5 a value of 1.3 becomes 1.5.
                var rounded = Math.Round(realRequestedVal.RealValue / (double) m_quantisationSize, 0) * (double) m_quantisationSize;
                restrictedValue = RealValueEventArgs.GetRealValueEventArgs(rounded);
            }
            else
            {
                restrictedValue = realRequestedVal;
            }
            // Only quantises; range clamping is done separately by LimitOutputValue.
            return restrictedValue;
        }

        public override ValueEventArgs LimitOutputValue(ValueEventArgs requestedVal)
        {
            var realRequestedVal = requestedVal as RealValueEventArgs;
            if (realRequestedVal == null)
            {
                throw new ArgumentException(
                    "requestedVal isn't a RealValueEventArgs. Can't check it's within range.");
            }
            var intVal = realRequestedVal.RealValue;
            double? clippedVal = null;
            // Values outside the grouped range are clamped to it, so with a range of 0–10 a value
            // of 12 becomes 10 and a value of -3 becomes 0.
            if (intVal < m_groupedMin)
            {
                clippedVal = m_groupedMin;
            }
            else if (intVal > m_groupedMax)
            {
                clippedVal = m_groupedMax;
            }

            if (clippedVal == null)
            {
                return realRequestedVal;
            }
            else
            {
                return RealValueEventArgs.GetRealValueEventArgs(clippedVal.Value);
            }
        }
    }
}
