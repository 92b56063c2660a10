/*
 * Keeps the master and slave links of the base grouping but changes no values. Ungrouped and
 * display values pass through unchanged in both directions, so a master only triggers the base
 * class's propagation to its slaves.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    public class NoGroupingMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
    {
        public NoGroupingMasterSlaveGenericGrouping(GenericFunction genericFunction) : base(genericFunction)
        {
        }

        protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped,
            ValueEventArgs desiredDisplayVal, bool respectLockout)
        {
            return desiredDisplayVal;
        }

        protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal)
        {
            return preGroupingVal;
        }
    }
}
