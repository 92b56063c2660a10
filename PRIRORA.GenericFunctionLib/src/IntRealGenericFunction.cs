using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// @class IntRealGenericFunction
    /// 
    /// @brief Abstract Generic Function class using an integer as its core value
    /// 
    /// </summary>
    public abstract class IntRealGenericFunction : RealGenericFunction
    {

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
        protected IntRealGenericFunction(RealValueEventArgs initValue,
            double groupedMin, double groupedMax,
            double minScaledValue = Double.NaN, double maxScaledValue = Double.NaN,
            bool excludeFromLinking = false) :
            base(initValue, groupedMin, groupedMax, minScaledValue, maxScaledValue, excludeFromLinking)
        {
            // Default to quantising to whole numbers for integer GFs.
            SetQuantisationSize(1, true);
        }

        /// <summary>
        /// 
        /// @brief Returns the currently output value of this generic function as an integer.
        /// 
        /// </summary>
        /// 
        /// <returns>
        /// An int.
        /// </returns>
        public int CurrentIntValue
        {
            get
            {
                // Convert.ToInt32 rounds half to even, so a value of 2.5 becomes 2 and 3.5 becomes
                // 4; values outside the int range throw OverflowException.
                return Convert.ToInt32(CurrentRealValue.RealValue);
            }
        }

        /// <summary>
        /// 
        /// @brief Returns the current set or input value of this generic function as an integer.
        /// 
        /// </summary>
        /// 
        /// <returns>
        /// An int.
        /// </returns>
        public int CurrentIntValueForSetValue
        {
            get
            {
                // Reads the set or input value, not the output value; rounding and overflow behave
                // as in CurrentIntValue.
                return Convert.ToInt32(((RealValueEventArgs)CurrentValueForSetValue).RealValue);
            }
        }

        /// <summary>
        /// 
        /// @brief Sets the onscreen quantisation size. Generic functions will default to 1, so normally this will only
        /// be used if a function needs a larger onscreen increments.
        /// 
        /// </summary>
        /// 
        /// <param name="quantisationSize">  Size of the quantisation. </param>
        /// <param name="noUpdate">          (Optional) Whether to update the assigner GUI. </param>
        public void SetQuantisationSize(int quantisationSize, bool noUpdate = false)
        {
            // Any int converts to double exactly, so the quantisation step is kept unchanged.
            SetQuantisationSize(Convert.ToDouble(quantisationSize), noUpdate);
        }

    }
}
