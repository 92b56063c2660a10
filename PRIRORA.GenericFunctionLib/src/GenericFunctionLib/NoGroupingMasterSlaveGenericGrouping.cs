/*
 * Specializes the master-slave grouping so that both value hooks hand back their own input
 * unchanged and never use the master's values.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib.GenericFunctionLib
{
    public class NoGroupingMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
    {
        public NoGroupingMasterSlaveGenericGrouping(GenericFunction genericFunction) : base(genericFunction, true, false)
        {
        }

        /// <summary>
        /// Ignores both master values and respectLockout, so the desired value comes back
        /// unchanged.
        /// </summary>
        protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout)
        {
            return desiredDisplayVal;
        }

        /// <summary>
        /// Displays the pre-grouping value as is, so master values never alter what is shown.
        /// </summary>
        protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal)
        {
            return preGroupingVal;
        }
    }
}
