using JetBrains.Annotations;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A grouping mechanism that maintains the value of a slave versus any master with an offset type relationship.
    /// </summary>
    public class RealVcaMasterSlaveGenericGrouping : MasterSlaveGenericGrouping, IHasMasterLevelGroupLockout
    {
        /// <summary>
        /// A level that stops slaves from tracking the master if they go beyond the specified level.
        /// </summary>
        private readonly MasterLevelGroupLockout m_masterLevelGroupLockout;

        /// <summary>
        /// Whether generic channels treat master fader moves as vca moves.
        /// </summary>
        private bool m_slaveShowsMasterOffset;

        /// <summary>
        /// Whether this generic function's master contribution is currently disabled.
        /// </summary>
        private bool m_disabledAsVcaMaster;

        /// <summary>
        /// Whether the slave level is changed on master level change requests
        /// </summary>
        public bool AutoNullMasterAssignments { get; set; }

        /// <summary>
        /// Gets the <see cref="MasterLevelGroupLockout"/> which is used as the lockout level.
        /// </summary>
        public MasterLevelGroupLockout MasterLevelGroupLockout => m_masterLevelGroupLockout;

        /// <summary>
        /// Whether this generic function's master contribution is currently disabled.
        /// </summary>
        public bool DisabledAsVcaMaster => m_disabledAsVcaMaster;

        #region Construction

        /// <summary>
        /// The slave starts enabled as a VCA master; the lockout is optional.
        /// </summary>
        public RealVcaMasterSlaveGenericGrouping([NotNull] RealGenericFunction realGenericFunction, bool slaveShowsMasterOffsetMode, MasterLevelGroupLockout masterLevelGroupLockout = null) : base(realGenericFunction)
        {
            m_disabledAsVcaMaster = false;
            m_masterLevelGroupLockout = masterLevelGroupLockout;
            m_slaveShowsMasterOffset = slaveShowsMasterOffsetMode;
        }

        #endregion Construction

        /// <summary>
        /// Sets whether this function is switched to relative master offset mode.
        /// </summary>
        /// <param name="slaveShowsMasterOffset">The new relative master offset mode.</param>
        /// <param name="refreshDisplayValue">Whether to recalcualte the display value.</param>
        public void SetSlaveShowsMasterOffsetMode(bool slaveShowsMasterOffset, bool refreshDisplayValue = true)
        {
            m_slaveShowsMasterOffset = slaveShowsMasterOffset;
            if (refreshDisplayValue)
            {
                GenericFunction.RefreshOutputs();
            }
        }

        public void SetDisabledAsVcaMaster(bool disabledAsVcaMaster)
        {
            m_disabledAsVcaMaster = disabledAsVcaMaster;
            GenericFunction.RefreshOutputs();
        }

        protected override ValueEventArgs GetUngroupedValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout)
        {
            RealValueEventArgs destVal = masterDisplayVal as RealValueEventArgs;
            RealValueEventArgs sourceVal = desiredDisplayVal as RealValueEventArgs;

            RealValueEventArgs ungroupedVal;
            if (m_slaveShowsMasterOffset)
            {
                if (respectLockout && m_masterLevelGroupLockout != null &&
                    m_masterLevelGroupLockout.MasterLevelBlocksSlaveMoves(destVal.RealValue))
                {
                    //slave does not track masters at this master Level
                    ungroupedVal = null;
                }
                else
                {
                    // With offset mode the master's display value is taken off the slave: display
                    // -4 with master -6 gives ungrouped 2. A zero master returns the same
                    // instance.
                    ungroupedVal = destVal.RealValue == 0
                        ? sourceVal
                        : RealValueEventArgs.GetRealValueEventArgs(sourceVal.RealValue -
                                                                   destVal.RealValue);
                }
            }
            else
            {
                ungroupedVal = sourceVal;
            }
            return ungroupedVal;
        }

        protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal)
        {
            RealValueEventArgs destVal = masterDisplayVal as RealValueEventArgs;
            RealValueEventArgs sourceVal = preGroupingVal as RealValueEventArgs;

            ValueEventArgs updateVal;
            if (m_slaveShowsMasterOffset)
            {
                updateVal = AddVcaOffset(destVal, sourceVal);
            }
            else
            {
                updateVal = preGroupingVal;
            }
            return updateVal;
        }

        private RealValueEventArgs AddVcaOffset(RealValueEventArgs masterDisplayVal, RealValueEventArgs displayVal)
        {
            RealValueEventArgs updateVal;
            // Zero values return the other operand unchanged instead of adding; otherwise the sum
            // is used, for example 2 + -6 = -4.
            if (displayVal.RealValue == 0)
            {
                updateVal = masterDisplayVal;
            }
            else if (masterDisplayVal.RealValue == 0)
            {
                updateVal = displayVal;
            }
            else
            {
                updateVal =
                    RealValueEventArgs.GetRealValueEventArgs(displayVal.RealValue + masterDisplayVal.RealValue);
            }
            return updateVal;
        }

        protected override ValueEventArgs AddUndisplayedVcaOffset(GenericFunction masterGenericFunction, [CanBeNull] ValueEventArgs displayVal)
        {
            RealValueEventArgs sourceVal = displayVal as RealValueEventArgs;

            ValueEventArgs combinedVcaVal;
            RealVcaMasterSlaveGenericGrouping masterGroup = masterGenericFunction.GenericGrouping as RealVcaMasterSlaveGenericGrouping;
            // A null master grouping counts as enabled, because null != true.
            if(masterGroup?.DisabledAsVcaMaster != true)
            {
                if (m_slaveShowsMasterOffset)
                {
                    //both assignable functions will respond to vca so no action is required
                    combinedVcaVal = displayVal;
                }
                else
                {
                    //get the display value of the master and take out the ungrouped (non vca) component of the values
                    RealValueEventArgs masterDisplayVal = masterGenericFunction.CurrentDisplayValue as RealValueEventArgs;
                    combinedVcaVal = AddVcaOffset(masterDisplayVal, sourceVal);
                }
            }
            else
            {
                //master is disabled so we will not apply their undisplayed offset
                if (m_slaveShowsMasterOffset)
                {
                    //use the difference between the master and slaves undisplayed configuration to know the offset between the master and slave
                    //(add a new vca of the inverse of the previous vca) to revert the vca from the master and 
                    //(add the old vca) to apply the vca directly to the slave
                    RealValueEventArgs masterUngroupedVal = masterGenericFunction.CurrentUngroupedValue as RealValueEventArgs;
                    // For a disabled master the master's ungrouped value is negated and added, to
                    // take that master's contribution back out of the slave's value.
                    combinedVcaVal = AddVcaOffset(
                        RealValueEventArgs.GetRealValueEventArgs(masterUngroupedVal.RealValue * -1), sourceVal);
                }
                else
                {
                    //no action required
                    combinedVcaVal = sourceVal;
                }
            }
            return combinedVcaVal;
        }

        protected override ValueEventArgs SlaveUngroupedValueRequiredByGroupChange(GroupingAction action, ValueEventArgs masterVal, ValueEventArgs slaveUngroupedVal)
        {
            ValueEventArgs ungroupedVal;
            // Without auto-null the slave's ungrouped value is kept as it is on grouping changes.
            if (!AutoNullMasterAssignments)
            {
                ungroupedVal = null;
            }
            else
            {
                RealValueEventArgs masterValReal = masterVal as RealValueEventArgs;
                RealValueEventArgs slaveUngroupedReal = slaveUngroupedVal as RealValueEventArgs;
                // On adding a master at 5 the slave's ungrouped value drops by 5; on removing it,
                // it rises by 5, so the displayed level stays where it was.
                double adjustment = action == GroupingAction.Add ? masterValReal.RealValue : -masterValReal.RealValue;
                ungroupedVal = adjustment == 0
                    ? slaveUngroupedReal
                    : RealValueEventArgs.GetRealValueEventArgs(slaveUngroupedReal.RealValue - adjustment);
            }
            return ungroupedVal;
        }
    }
}
