/*
 * Adapts the base class's generic value hooks to real-valued apply and remove operations. An
 * optional master-level lockout can stop a slave from following its master. GetUngroupedValue
 * returns null when the lockout blocks, and the base FindUngroupedVal stops walking the masters on
 * that null. Otherwise it strips the grouping through RemoveRelativeGrouping. GetDisplayValue
 * always forwards to ApplyRelativeGrouping. Both hooks expect real-valued arguments, because the
 * as casts give null for any other kind.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public abstract class RealRelativeMasterSlaveGenericGrouping : MasterSlaveGenericGrouping, IHasMasterLevelGroupLockout
    {
        private readonly MasterLevelGroupLockout m_masterLevelGroupLockout;

        public MasterLevelGroupLockout MasterLevelGroupLockout => m_masterLevelGroupLockout;

        protected abstract RealValueEventArgs ApplyRelativeGrouping(RealValueEventArgs ungroupedSlave,
            RealValueEventArgs currentMaster, RealValueEventArgs masterWhenGrouped);

        protected abstract RealValueEventArgs RemoveRelativeGrouping(RealValueEventArgs groupedSlave,
            RealValueEventArgs currentMaster, RealValueEventArgs masterWhenGrouped);

        #region Construction

        /// <summary>
        /// The base constructor runs with its defaults, so multiple masters are allowed and the
        /// ungrouped value is not linked to the master's.
        /// </summary>
        protected RealRelativeMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction,
            MasterLevelGroupLockout masterLevelGroupLockout) : base(realGenericFunction)
        {
            m_masterLevelGroupLockout = masterLevelGroupLockout;
        }

        #endregion

        protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal,
            ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout)
        {
            ValueEventArgs ungroupedVal;
            RealValueEventArgs currentMaster = masterDisplayVal as RealValueEventArgs;
            // The lockout is checked only when respectLockout is true. The base ProcessGrouping
            // passes false when it recomputes slaves, so that path ignores the lockout.
            if (respectLockout && m_masterLevelGroupLockout != null &&
                m_masterLevelGroupLockout.MasterLevelBlocksSlaveMoves(currentMaster.RealValue))
            {
                //slave does not track masters at this master Level
                ungroupedVal = null;
            }
            else
            {
                // Here the desired display value is the grouped slave value, and removing the
                // grouping turns it back into an ungrouped value.
                ungroupedVal = RemoveRelativeGrouping(desiredDisplayVal as RealValueEventArgs, currentMaster,
                    masterDisplayValWhenGrouped as RealValueEventArgs);
            }
            return ungroupedVal;
        }

        protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal)
        {
            return ApplyRelativeGrouping(preGroupingVal as RealValueEventArgs, masterDisplayVal as RealValueEventArgs,
                masterDisplayValWhenGrouped as RealValueEventArgs);
        }
    }
}
