using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// The slave is linked to one master: it takes the master's ungrouped value and shows the
    /// master's display value.
    /// </summary>
    public class LinkToMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
    {
        public LinkToMasterSlaveGenericGrouping(GenericFunction genericFunction)
            : base(genericFunction, false, true)
        {
        }

        protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout)
        {
            return desiredDisplayVal;
        }

        protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal)
        {
            return masterDisplayVal;
        }
    }
}
