using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Provides the ability to restrict input values of an IntRealGenericFunction
    /// Requires ValidInputValues to be setup, and does not support calculated values.
    /// </summary>
    public class RestrictedInputIntRealGenericFunction : IntRealGenericFunction
    {
        /// <summary>
        /// Overrides restriction to only the input values, does not support calculated
        /// input values.
        /// </summary>
        protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
        {
            // Override requestedVal restriction to only the set input values.  Doesn't restict to min/max currently.
            if (ValidInputValues != null && !ValidInputValues.Contains(((RealValueEventArgs)requestedVal).RealValue))
            {
                // A disallowed value keeps the current value; the base class's quantising and NaN
                // handling are not applied.
                return CurrentValue;
            }
            else
            {
                return requestedVal;
            }
        }

        /// <summary>
        /// Stays null unless it was set in the constructor or by SetValidValues.
        /// </summary>
        public HashSet<double> ValidInputValues { get; private set; }  // doesn't support anything outside the grouping Min and Max as it doesn't call base.RestrictValue

        public RestrictedInputIntRealGenericFunction(RealValueEventArgs initValue, double groupedMin, double groupedMax, HashSet<double> validValues = null, double minScaledValue = Double.NaN, double maxScaledValue = Double.NaN) : 
            base(initValue, groupedMin, groupedMax, minScaledValue, maxScaledValue, false)
        {
            // Without validValues, ValidInputValues stays null and RestrictValue allows any
            // value.
            if (validValues != null)
            {
                ValidInputValues = validValues;
            }
        }

        /// <summary>
        /// Hardware updates are left to the base class for other functions; this one sends none.
        /// </summary>
        protected override void UpdateHardware()
        {
            // Any value for this RestrictedInput (such as permanent mutes) will be set hardware side
            return;
        }

        public void SetValidValues(IEnumerable<int> validValues)
        {
            // Each int becomes a double before the values are deduplicated.
            SetValidValues(validValues.Select(validValue => (double)validValue).Distinct().ToList());
        }

        /// <summary>
        /// Sets the input values that are permitted for this IntRealGenericFunction when using restricted inputs
        /// 
        /// Exposed as IEnumerable rather than List, so that property will work with search db/sandmonads
        /// without additional code.
        /// </summary>
        /// <param name="validValues">
        /// Distinct list of input values.  Not a HashSet as SceneEditor doesn't know how to
        /// parse that class at this time.
        /// </param>
        public void SetValidValues(IEnumerable<double> validValues)
        {
            HashSet<double> validValuesHashSet = new HashSet<double>();

            foreach (var validValue in validValues)
            {
                validValuesHashSet.Add(validValue);
            }

            // The whole set is replaced at once rather than edited, so a reader sees either the
            // old set or the new one.
            ValidInputValues = validValuesHashSet;

            // The assigner function is prepared again so it picks up the new allowed values.
            GenericAssignerFunction.PrepareAgain();
        }
    }
}
