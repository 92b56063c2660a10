/*
 * Groups a real-valued slave to its masters by an additive offset. The offset is how far the
 * master has moved since grouping, that is, its current display value minus its display value when
 * grouped. Applying the grouping adds this offset to the slave's ungrouped value, and removing it
 * subtracts the offset again. For example, with a master grouped at -10 and now at -4, the offset
 * is 6: a slave ungrouped at -20 shows -14, and -14 maps back to -20.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class OffsetRelativeMasterSlaveGenericGrouping : RealRelativeMasterSlaveGenericGrouping
    {
        public OffsetRelativeMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction, MasterLevelGroupLockout masterLevelGroupLockout = null) : base(realGenericFunction, masterLevelGroupLockout)
        {
        }

        protected override RealValueEventArgs ApplyRelativeGrouping(RealValueEventArgs ungroupedSlave, RealValueEventArgs currentMaster, RealValueEventArgs masterWhenGrouped)
        {
            RealValueEventArgs ammendedSlaveDisplayVal;
            double masterVal = currentMaster.RealValue;
            double masterWhenGroupedVal = masterWhenGrouped.RealValue;
            // When the master has not moved, the input instance is returned as is and no new value
            // is created.
            if(masterVal == masterWhenGroupedVal)
            {
                ammendedSlaveDisplayVal = ungroupedSlave;
            }
            else
            {
                double offset = masterVal - masterWhenGroupedVal;
                ammendedSlaveDisplayVal = RealValueEventArgs.GetRealValueEventArgs(ungroupedSlave.RealValue + offset);
            }
            return ammendedSlaveDisplayVal;
        }

        protected override RealValueEventArgs RemoveRelativeGrouping(RealValueEventArgs groupedSlave, RealValueEventArgs currentMaster, RealValueEventArgs masterWhenGrouped)
        {
            RealValueEventArgs ammendedSlaveUngroupedVal;

            double masterVal = currentMaster.RealValue;
            double masterWhenGroupedVal = masterWhenGrouped.RealValue;
            if(masterVal == masterWhenGroupedVal)
            {
                ammendedSlaveUngroupedVal = groupedSlave;
            }
            else
            {
                double offset = masterVal - masterWhenGroupedVal;
                // This catches an offset that has gone to either infinity, for example when the
                // master sits at negative infinity.
                if(double.IsInfinity(offset))
                {
                    //We can end up blowing the limits, eg, if master is -infinity, but we know that the current slave level is not
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "OffsetRelativeMasterSlaveGenericGrouping.RemoveRelativeGrouping trapped infinity value for {0}.", GenericFunction.GenericAssignerFunction.Id);
                    // In that case the slave takes the master's grouped-time value rather than any
                    // value derived from the slave.
                    ammendedSlaveUngroupedVal = masterWhenGrouped;
                }
                else
                {
                    ammendedSlaveUngroupedVal = RealValueEventArgs.GetRealValueEventArgs(groupedSlave.RealValue - offset);
                }
            }
            return ammendedSlaveUngroupedVal;
        }
    }
}
