using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Base class for all generic groups that contains a master/slave relationship.
    /// </summary>
    public abstract class MasterSlaveGenericGrouping : GenericGrouping
    {
        /// <summary>
        /// Provide easy access to the master from the slave end.
        /// This collection must be kept in sync with the collections of masters in the other generic groupings.
        /// </summary>
        private HashSet<MasterData> m_masters;

        /// <summary>
        /// Provide easy access to the slaves from the master end.
        /// This collection must be kept in sync with the collections of masters in the other generic groupings.
        /// </summary>
        private HashSet<GenericFunction> m_slaveFunctions;

        /// <summary>
        /// Whether the slave should link its ungrouped value with the master rather than the actual display value.
        /// </summary>
        private readonly bool m_linkUngroupedToMaster;

        /// <summary>
        /// Whether this control should allow more than one master level
        /// </summary>
        private readonly bool m_allowMultipleMasters;

        /// <summary>
        /// Whether the slave knows to act as a master ie the slave value is the same as the master.
        /// </summary>
        private bool m_suspendAsSlave;

        /// <summary>
        /// Updates the ungrouped value if the slave contains any custom modifications or undisplayed offsets.
        /// </summary>
        /// <param name="masterDisplayVal">The master display value.</param>
        /// <param name="masterDisplayValWhenGrouped">The master display value when initially grouped.</param>
        /// <param name="desiredDisplayVal">The initial ungrouped value.</param>
        /// <param name="respectLockout">Whether a lockout mechanism is in place at the master level which may prevent slaves from making movements at certain master levels.</param>
        /// <returns>The ungrouped value with any custom vca offset removed.</returns>
        protected abstract ValueEventArgs GetUngroupedValue([NotNull] ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, [NotNull] ValueEventArgs desiredDisplayVal, bool respectLockout);

        /// <summary>
        /// Gets the display value for the slave taking into account the options for that particular slave.
        /// </summary>
        /// <param name="masterDisplayVal">The master display value.</param>
        /// <param name="masterDisplayValWhenGrouped">The <see cref="ValueEventArgs"/> of the master when initially grouped.</param>
        /// <param name="preGroupingVal">The <see cref="ValueEventArgs"/> of the slave before applying any grouping.</param>
        /// <returns>The <paramref name="preGroupingVal"/> with any grouping applied.</returns>
        protected abstract ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal, [NotNull] ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal);

        /// <summary>
        /// Whether this control should allow more than one master level
        /// </summary>
        public bool AllowMultipleMasters => m_allowMultipleMasters;

        /// <summary>
        /// Whether the slave knows to act as a master ie the slave value is the same as the master.
        /// </summary>
        public bool SuspendAsSlave => m_suspendAsSlave;

        #region Construction

        /// <summary>
        /// Defaults allow several masters and link the slave's display value, not its ungrouped
        /// value, to the master.
        /// </summary>
        protected MasterSlaveGenericGrouping([NotNull] GenericFunction genericFunction, bool allowMultipleMasters = true, bool linkUngroupedToMaster = false) : base(genericFunction)
        {
            m_allowMultipleMasters = allowMultipleMasters;
            m_linkUngroupedToMaster = linkUngroupedToMaster;
        }

        #endregion Construction

        /// <summary>
        /// Gets the list of functions being used as masters from the master's generic function side.
        /// </summary>
        /// <returns>The <see cref="GenericFunction"/> list of functions which are feeding into this generic function.</returns>
        [NotNull]
        public IReadOnlyList<GenericFunction> GetMasterFunctions()
        {
            // The shared empty list is returned when there are no masters, so callers receive an
            // IReadOnlyList and must not cast it back to modify it.
            List<GenericFunction> list;
            lock(s_groupingLock)
            {
                // The projection is copied into a new list while the lock is held, so the caller
                // can enumerate it after the lock is released without racing AddMaster or
                // RemoveMaster.
                list = m_masters == null ? s_emptyGenericFunctionList : m_masters.Select(curMasterData => curMasterData.MasterGenericFunction).ToList();
            }
            PriroraAssert.Assert(list != null);
            return list;
        }

        /// <summary>
        /// Gets the list of functions which are slaved to this function.
        /// </summary>
        /// <returns>The <see cref="GenericFunction"/> list of functions slaved to this function.</returns>
        [NotNull]
        public IReadOnlyList<GenericFunction> GetSlaveFunctions()
        {
            List<GenericFunction> list;
            lock(s_groupingLock)
            {
                // A copy is taken under the lock for the same reason; the live set is never handed
                // out.
                list = m_slaveFunctions == null ? s_emptyGenericFunctionList : new List<GenericFunction>(m_slaveFunctions);
            }
            PriroraAssert.Assert(list != null);
            return list;
        }

        /// <summary>
        /// Add a master to this function.
        /// </summary>
        /// <param name="newMaster">The new master <see cref="GenericFunction"/> to add to this function.</param>
        /// <param name="preserveValue">Apply this to the new master or the slave.</param>
        /// <param name="moreMasterChangesToFollow">Whether to suppress updating the slave's masters if more will follow in the next set of master changes.</param>
        public void AddMaster([NotNull] GenericFunction newMaster, bool preserveValue = false, bool moreMasterChangesToFollow = false)
        {
            // The lock is held for the whole add so that this slave's master set and the master's
            // slave set change together and stay in sync.
            PriroraAssert.Assert(newMaster != null);
            lock(s_groupingLock)
            {
                if(m_masters == null)
                {
                    m_masters = new HashSet<MasterData>();
                }

                //Ensure we only have one master if it is only allowed one.
                if(!m_allowMultipleMasters && m_masters.Count > 0)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Attempt to add grouping master to {0}, but it already has a master and is only allowed one.", GenericFunction);
                }
                else
                {
                    ValueEventArgs masterWhenGrouped;

                    // preserveValue keeps the master's current display value as the reference, so
                    // the offset starts at zero and only the slave's stored ungrouped value may be
                    // adjusted.
                    if(preserveValue)
                    {
                        //preserve the new master's value (ammend the display value of the slave)

                        //preserve the new master display value
                        masterWhenGrouped = newMaster.CurrentDisplayValue;

                        //ammend the display value of the slave
                        ValueEventArgs requiredUngroupedVal = SlaveUngroupedValueRequiredByGroupChange(GroupingAction.Add, newMaster.CurrentValue, GenericFunction.CurrentUngroupedValue);
                        // A null result means the subclass wants the slave's ungrouped value left
                        // alone.
                        if(requiredUngroupedVal != null)
                        {
                            GenericFunction.ForceStoreUngroupedValue(requiredUngroupedVal);
                        }
                    }
                    else
                    {
                        //preserve the slave's value (ammend the new master value)

                        //preserve the ungrouped val against the master val
                        masterWhenGrouped = newMaster.InitValue;

                        //check the way the slave is to be grouped, ignore if it's suspended
                        if(m_linkUngroupedToMaster && !m_suspendAsSlave)
                        {
                            GenericFunction.ForceStoreUngroupedValue(newMaster.CurrentUngroupedValue);
                        }
                        else
                        {
                            //link the ungrouped value in the new master with the relative display value for the slave
                            GenericFunction.SetUngroupedValue(GenericFunction.InitValue, true, FunctionNewValueOrigin.Unknown);
                        }
                    }

                    //Apply the changes to update the new stored values
                    m_masters.Add(new MasterData(masterWhenGrouped, newMaster));
                    ((MasterSlaveGenericGrouping)newMaster.GenericGrouping).AddSlave(GenericFunction);
                }
            }

            //update the grouping with the new slave value
            ProcessGrouping(GenericFunction.CurrentUngroupedValue);

            MasterAdded(newMaster, moreMasterChangesToFollow);
        }

        /// <summary>
        /// Remove a master or multiple masters from this function.
        /// </summary>
        /// <param name="masterFunction">The master to remove, the specific master is removed if supplied, otherwise all masters are removed.</param>
        /// <param name="moreMasterChangesToFollow">Whether to suppress updating the slave's masters if more will follow in the next set of master changes.</param>
        public void RemoveMaster(GenericFunction masterFunction = null, bool moreMasterChangesToFollow = false)
        {
            // Removed entries are collected first because a HashSet cannot be changed while it is
            // being enumerated.
            var masterData = new List<MasterData>();
            lock(s_groupingLock)
            {
                if(m_masters != null)
                {
                    //the removal requires changes to the slaves because of the grouping, as such you can not 
                    //defer the change in slaves since it will casue AddSlave and RemoveSlave methods to evaluate their dicts while they are being modified.

                    //fill up the list with items we want to remove
                    foreach(MasterData curData in m_masters)
                    {
                        // A null masterFunction matches every entry, so the call removes all
                        // masters.
                        if(masterFunction == null || masterFunction == curData.MasterGenericFunction)
                        {
                            masterData.Add(curData);
                        }
                    }

                    //remove the masters in the list
                    foreach(MasterData curMasterData in masterData)
                    {
                        GenericFunction curMaster = curMasterData.MasterGenericFunction;

                        //make sure the slave value is preserved as much as possible
                        ValueEventArgs requiredUngroupedVal = SlaveUngroupedValueRequiredByGroupChange(GroupingAction.Remove, curMaster.CurrentValue, GenericFunction.CurrentUngroupedValue);
                        // The slave's ungrouped value is adjusted before the link is broken, while
                        // the master's value still applies.
                        if(requiredUngroupedVal != null)
                        {
                            GenericFunction.ForceStoreUngroupedValue(requiredUngroupedVal);
                        }

                        var masterGrouping = curMaster.GenericGrouping as MasterSlaveGenericGrouping;
                        // The as-cast is not null-checked; a master whose grouping is not
                        // master/slave throws here.
                        masterGrouping.RemoveSlave(GenericFunction);
                        m_masters.Remove(curMasterData);
                    }

                    // An empty set is dropped to null, which the rest of the class reads as "no
                    // masters".
                    if(m_masters.Count == 0)
                    {
                        m_masters = null;
                    }
                }
            }

            //update the slave with the new display values if they were changed
            ProcessGrouping(GenericFunction.CurrentUngroupedValue);

            //tell any inheritor to handle it's own cleanup
            foreach(MasterData curData in masterData)
            {
                // Inheritors are told only after the grouping has been recomputed, one call for
                // each master removed.
                MasterRemoved(curData.MasterGenericFunction, moreMasterChangesToFollow);
            }
        }

        /// <summary>
        /// Called when a master is added to let inheritors know the change has occurred.
        /// </summary>
        /// <param name="newMaster">The new master function.</param>
        /// <param name="moreMasterChangesToFollow">Whether to suppress updating the slave's masters if more will follow in the next set of master changes.</param>
        /// <remarks>This should not be used to add/remove slaves or masters.</remarks>
        protected virtual void MasterAdded(GenericFunction newMaster, bool moreMasterChangesToFollow = false)
        {
        }

        /// <summary>
        /// Called when a master is removed to let inheritors know the change has occurred.
        /// </summary>
        /// <param name="masterRemoved">The removed master function.</param>
        /// <param name="moreMasterChangesToFollow">Whether to suppress updating the slave's masters if more will follow in the next set of master changes.</param>
        /// <remarks>This should not be used to add/remove slaves or masters.</remarks>
        protected virtual void MasterRemoved(GenericFunction masterRemoved, bool moreMasterChangesToFollow = false)
        {
        }

        /// <summary>
        /// Add a slave to this function.
        /// </summary>
        /// <param name="newSlave">The new slave <see cref="GenericFunction"/> to add to this function.</param>
        private void AddSlave(GenericFunction newSlave)
        {
            PriroraAssert.Assert(newSlave != null);
            // The set is created before the lock is taken; AddSlave is only called from AddMaster,
            // which already holds the shared lock.
            if(m_slaveFunctions == null)
            {
                m_slaveFunctions = new HashSet<GenericFunction>();
            }
            lock(s_groupingLock)
            {
                m_slaveFunctions.Add(newSlave);
            }
        }

        /// <summary>
        /// Remove a slave from this function.
        /// </summary>
        /// <param name="slave">The slave <see cref="GenericFunction"/> to remove from this function.</param>
        private void RemoveSlave(GenericFunction slave)
        {
            PriroraAssert.Assert(slave != null);
            lock(s_groupingLock)
            {
                if(m_slaveFunctions != null)
                {
                    m_slaveFunctions.Remove(slave);
                    if(m_slaveFunctions.Count == 0)
                    {
                        // An empty set is dropped to null, matching the null checks in
                        // ProcessGrouping and GetSlaveFunctions.
                        m_slaveFunctions = null;
                    }
                }
            }
        }

        /// <summary>
        /// Sets whether the slave knows to act as a master ie the slave value is the same as the master.
        /// </summary>
        /// <param name="suspend">Whether to suspend the master/slave activity.</param>
        public void SetSuspendAsSlave(bool suspend)
        {
            // The old value is read before the lock so the grouping is only recomputed when the
            // flag actually changes.
            bool oldSuspended = m_suspendAsSlave;
            lock(s_groupingLock)
            {
                m_suspendAsSlave = suspend;
            }

            if(m_suspendAsSlave != oldSuspended)
            {
                ProcessGrouping(GenericFunction.CurrentUngroupedValue);
            }
        }

        /// <summary>
        /// Updates the ungrouped value to the required equivalent of the supplied <see cref="ValueEventArgs"/>.
        /// </summary>
        /// <param name="desiredDisplayVal">The display <see cref="ValueEventArgs"/> which needs to be broken up into the ungrouped values.</param>
        /// <param name="respectLockout">Whether a lockout mechanism is in place at the master level which may prevent slaves from making movements at certain master levels.</param>
        public sealed override ValueEventArgs FindUngroupedVal(ValueEventArgs desiredDisplayVal, bool respectLockout = true)
        {
            PriroraAssert.Assert((desiredDisplayVal != null));
            ValueEventArgs ungroupedVal = desiredDisplayVal;
            lock(s_groupingLock)
            {
                // While suspended, or with no masters, the desired display value is itself the
                // ungrouped value.
                if(!m_suspendAsSlave && m_masters != null)
                {
                    foreach(var val in m_masters)
                    {
                        //get the ungrouped version of the val also taking into account any undisplayed vca offset.
                        ValueEventArgs masterDisplayVal = val.MasterGenericFunction.CurrentDisplayValue;
                        // Each master strips its contribution in turn, so with several masters the
                        // result chains, for example display 10 less offset 3 less offset 2 gives
                        // 5.
                        ungroupedVal = GetUngroupedValue(masterDisplayVal, val.MasterDisplayValWhenGrouped, ungroupedVal, respectLockout);

                        // A null from a lockout stops the chain and is returned, and callers must
                        // treat null as "leave the slave unchanged".
                        if(ungroupedVal == null)
                        {
                            //the slave does not track masters at high levels.
                            break;
                        }
                    }
                }
            }
            return ungroupedVal;
        }

        /// <summary>
        /// Adjusts the <see cref="GenericFunction"/> to match the supplied ungrouped value accounting for the offset.
        /// </summary>
        /// <param name="ungroupedVal">The ungrouped value to set this <see cref="GenericFunction"/> to taking into account the offset caused by the master.</param>
        public sealed override void ProcessGrouping(ValueEventArgs ungroupedVal)
        {
            ValueEventArgs displayVal = ungroupedVal;
            lock(s_groupingLock)
            {
                if(!m_suspendAsSlave && m_masters != null)
                {
                    foreach(var val in m_masters)
                    {
                        // Masters are applied in HashSet order; for the additive groupings here
                        // that order does not change the result.
                        displayVal = GetDisplayValue(val.MasterGenericFunction.CurrentDisplayValue, val.MasterDisplayValWhenGrouped, displayVal);
                    }
                }
            }
            // Modify runs outside the lock because it updates the function's outputs.
            GenericFunction.Modify(displayVal);

            //update any slaves with the same ungrouped and the new display value because we changed.
            GenericFunction[] slavesToUpdate = null;
            lock(s_groupingLock)
            {
                if(m_slaveFunctions != null)
                {
                    //pass through all our slaves and update them as needed
                    foreach(GenericFunction curSlaveFunction in m_slaveFunctions)
                    {
                        var masterSlaveGenericGrouping = (MasterSlaveGenericGrouping)curSlaveFunction.GenericGrouping;

                        // Check if the function is being controlled by an lp control, if so store the ungrouped value directly.
                        if(masterSlaveGenericGrouping.m_linkUngroupedToMaster && !masterSlaveGenericGrouping.m_suspendAsSlave)
                        {
                            // function is controlled with lp control so set the function with the lp
                            curSlaveFunction.ForceStoreUngroupedValue(ungroupedVal);
                        }

                        // Skip any function whose assigned control is not touched unless it requests an auto null to cancel master changes.
                        if(!curSlaveFunction.AssignedControlTouched)
                        {
                            var slaveCanRequestAutoNull = curSlaveFunction as ICanRequestAutoNullAsSlave;
                            if(slaveCanRequestAutoNull == null || !slaveCanRequestAutoNull.AutoNullToCancelMasterChanges)
                            {
                                continue;
                            }
                        }

                        // Other slaves keep their displayed value: the ungrouped value is worked
                        // back from it, with lockout ignored.
                        if(!masterSlaveGenericGrouping.m_linkUngroupedToMaster && !masterSlaveGenericGrouping.m_suspendAsSlave)
                        {
                            //get the display value of the slave
                            ValueEventArgs slaveDisplayVal = curSlaveFunction.CurrentDisplayValue;

                            //get the new ungrouped value based on that display value
                            ValueEventArgs newUngroupedVal = masterSlaveGenericGrouping.FindUngroupedVal(slaveDisplayVal, false);
                            if(newUngroupedVal != null)
                                curSlaveFunction.ForceStoreUngroupedValue(newUngroupedVal);
                        }
                    }
                    // The slaves are copied to an array so the recursive ProcessGrouping calls
                    // below run outside the lock.
                    slavesToUpdate = m_slaveFunctions.ToArray();
                }
            }

            //pass the updates on to any grouping of our slaves
            if(slavesToUpdate != null)
            {
                foreach(GenericFunction curSlave in slavesToUpdate)
                {
                    // The recursion goes down the master-to-slave chain; a cycle of masters would
                    // never end.
                    curSlave.GenericGrouping.ProcessGrouping(curSlave.CurrentUngroupedValue);
                }
            }
        }

        /// <summary>
        /// Applies the masters undisplayed vca grouping as necessary to the display value.
        /// </summary>
        /// <param name="displayVal">The slaves display value.</param>
        /// <returns>A new <see cref="ValueEventArgs"/> of <paramref name="displayVal"/> taking into account any undisplayed value of the master.</returns>
        public sealed override ValueEventArgs ApplyUndisplayedVcaGrouping(ValueEventArgs displayVal)
        {
            ValueEventArgs vcaVal = displayVal;
            lock(s_groupingLock)
            {
                if(!m_suspendAsSlave && m_masters != null)
                {
                    foreach(var val in m_masters)
                    {
                        //get the vca value of this master
                        GenericFunction masterGenericFunction = val.MasterGenericFunction;

                        //get the vca display value after taking into account any required offset of the master
                        ValueEventArgs combinedVcaVal = AddUndisplayedVcaOffset(masterGenericFunction, vcaVal);

                        //pass it to the grouping of this master in case it has an imbedded vca contribution
                        vcaVal = masterGenericFunction.GenericGrouping.ApplyUndisplayedVcaGrouping(combinedVcaVal);
                    }
                }
            }
            return vcaVal;
        }

        /// <summary>
        /// Whether it is safe to destroy this instance.
        /// </summary>
        /// <returns><see langword="true"/> if there are no masters or slaves.</returns>
        internal override bool CheckSafeToDestroy()
        {
            // Both lists are taken as copies under the lock; destroying a function while it still
            // has masters or slaves would leave the other side holding links to it.
            return GetMasterFunctions().Count == 0 && GetSlaveFunctions().Count == 0;
        }

        /// <summary>
        /// Only the suspend flag is copied, and only when the source is also a master/slave
        /// grouping.
        /// </summary>
        internal override void ConfigureSettingsToMatch(GenericGrouping sourceGenericGrouping)
        {
            bool? suspendAsSlave = (sourceGenericGrouping as MasterSlaveGenericGrouping)?.SuspendAsSlave;
            if(suspendAsSlave != null)
            {
                SetSuspendAsSlave(suspendAsSlave.Value);
            }
        }

        /// <summary>
        /// Returning displayVal unchanged means the base grouping adds no undisplayed offset.
        /// </summary>
        protected virtual ValueEventArgs AddUndisplayedVcaOffset(GenericFunction masterGenericFunction, [CanBeNull] ValueEventArgs displayVal)
        {
            //when not overridden, simply skip the relative master generic display
            return displayVal;
        }

        /// <summary>
        /// Returning null means no subclass change: the slave's ungrouped value is kept as it is
        /// when grouped or ungrouped.
        /// </summary>
        protected virtual ValueEventArgs SlaveUngroupedValueRequiredByGroupChange(GroupingAction action, ValueEventArgs masterVal, ValueEventArgs slaveUngroupedVal)
        {
            //when not overridden, simply do not ammend the slave
            return null;
        }

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MasterSlaveGenericGrouping");
        private static readonly List<GenericFunction> s_emptyGenericFunctionList = new List<GenericFunction>();

        //grouping lock
        protected static readonly object s_groupingLock = new object();

        #region Nested Enums and Structures

        public enum GroupingAction
        {
            Add,    // Grouping added to the master control 
            Remove  // Grouping removed from the master control ie ungrouping
        }

        /// <summary>
        /// Holds one master together with the master display value that was captured when this link
        /// was made.
        /// </summary>
        private class MasterData
        {
            //the masters display value when the grouping was established
            private readonly ValueEventArgs m_masterDisplayValWhenGrouped;

            //the master generic function
            private readonly GenericFunction m_masterGenericFunction;

            public ValueEventArgs MasterDisplayValWhenGrouped => m_masterDisplayValWhenGrouped;

            public GenericFunction MasterGenericFunction => m_masterGenericFunction;

            public MasterData(ValueEventArgs masterDisplayVal, GenericFunction masterGenericFunction)
            {
                m_masterDisplayValWhenGrouped = masterDisplayVal;
                m_masterGenericFunction = masterGenericFunction;
            }
        }

        #endregion Nested Enums and Structures
    }
}
