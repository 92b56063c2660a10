using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// The slave follows the master's change since grouping as a factor: master from 2 to 3 makes
    /// slave 4 show 6. A master grouped at 0 gives no factor, so the slave keeps its value.
    /// </summary>
    public class FactorRelativeMasterSlaveGenericGrouping : RealRelativeMasterSlaveGenericGrouping
    {
        public FactorRelativeMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction, MasterLevelGroupLockout masterLevelGroupLockout = null)
            : base(realGenericFunction, masterLevelGroupLockout)
        {
        }

        protected override RealValueEventArgs ApplyRelativeGrouping(RealValueEventArgs ungroupedSlave, RealValueEventArgs currentMaster, RealValueEventArgs masterWhenGrouped)
        {
            var factor = Factor(currentMaster, masterWhenGrouped);
            return factor == 1 ? ungroupedSlave : RealValueEventArgs.GetRealValueEventArgs(ungroupedSlave.RealValue * factor);
        }

        protected override RealValueEventArgs RemoveRelativeGrouping(RealValueEventArgs groupedSlave, RealValueEventArgs currentMaster, RealValueEventArgs masterWhenGrouped)
        {
            var factor = Factor(currentMaster, masterWhenGrouped);
            return factor == 1 || factor == 0 ? groupedSlave : RealValueEventArgs.GetRealValueEventArgs(groupedSlave.RealValue / factor);
        }

        private static double Factor(RealValueEventArgs currentMaster, RealValueEventArgs masterWhenGrouped)
        {
            var factor = currentMaster.RealValue / masterWhenGrouped.RealValue;
            return double.IsNaN(factor) || double.IsInfinity(factor) ? 1 : factor;
        }
    }
}
