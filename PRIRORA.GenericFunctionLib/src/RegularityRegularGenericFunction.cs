/*
 * Abstract generic function whose value pairs a regularity with a regular. RestrictValue accepts a
 * requested value only when the regular lies within the bounds of its own regularity and, if a set
 * of valid regularities was given, the regularity is in that set. Any other request is replaced by
 * the initial value rather than the current one.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    public abstract class RegularityRegularGenericFunction : GenericFunction
    {
        /// <summary>
        /// Null means every regularity is accepted. The field is set only in the constructor.
        /// </summary>
        private readonly HashSet<AssignerRegularity> m_validRegularities = null;
        internal HashSet<AssignerRegularity> ValidRegularities => m_validRegularities;

        protected RegularityRegularGenericFunction(RegularityRegularValueEventArgs initValue, IEnumerable<AssignerRegularity> validRegularities = null)
            : base(initValue, false)
        {
            if (validRegularities != null)
            {
                // The HashSet copies the supplied elements, so any duplicates in the sequence
                // collapse to one entry.
                m_validRegularities = new HashSet<AssignerRegularity>(validRegularities);
            }
        }

        /// <summary>
        /// 
        /// @brief Returns the currently output value of this generic function as a regularity and regular.
        /// 
        /// </summary>
        /// 
        /// <returns>
        /// A RegularityRegularValueEventArgs.
        /// </returns>
        public RegularityRegularValueEventArgs CurrentRegularityRegularValue => (RegularityRegularValueEventArgs)CurrentValue;


        protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
        {
            bool valueValid = true;
            var regularRequestedVal = requestedVal as RegularityRegularValueEventArgs;

            if (regularRequestedVal == null)
            {
                throw new ArgumentException("requestedVal isn't an appropriate RegularityRegularValueEventArgs. Can't check if it needs to be restricted.");
            }

            var regularity = regularRequestedVal.Regularity;
            var regular = regularRequestedVal.Regular;

            // Both bounds are inclusive, so a regular equal to the regularity's Min or Max is
            // still valid.
            if (regular < regularity.Min() || regular > regularity.Max())
            {
                valueValid = false;
            }

            if (m_validRegularities != null && !m_validRegularities.Contains(regularity))
            {
                valueValid = false;
            }

            if (!valueValid)
            {
                // Example: a regular one above its regularity's Max makes RestrictValue return
                // InitValue, not CurrentValue.
                return InitValue;
            }
            else
            {
                return requestedVal;
            }
        }
    }
}
