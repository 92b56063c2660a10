using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// The slave switches each time its master switches from the state it had when grouped: a
    /// master turned on since grouping shows an off slave as on, and an on slave as off.
    /// </summary>
    public class BoolRelativeMasterSlaveGenericGrouping : MasterSlaveGenericGrouping
    {
        public BoolRelativeMasterSlaveGenericGrouping(BoolGenericFunction boolGenericFunction)
            : base(boolGenericFunction)
        {
        }

        protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout)
        {
            return ApplyMasterChange(masterDisplayVal, masterDisplayValWhenGrouped, desiredDisplayVal);
        }

        protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal)
        {
            return ApplyMasterChange(masterDisplayVal, masterDisplayValWhenGrouped, preGroupingVal);
        }

        private static ValueEventArgs ApplyMasterChange(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs slaveVal)
        {
            var masterChanged = ((BoolValueEventArgs)masterDisplayVal).BoolValue != ((BoolValueEventArgs)masterDisplayValWhenGrouped).BoolValue;
            return masterChanged ? BoolValueEventArgs.GetBoolValueEventArgs(!((BoolValueEventArgs)slaveVal).BoolValue) : slaveVal;
        }
    }
}
