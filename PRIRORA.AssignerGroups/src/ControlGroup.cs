using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Describes a set of controls and groups of controls from other control groups
    /// these can be assigned to function groups.
    /// </summary>
    public class ControlGroup
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ControlGroup");

        private readonly ControlGroupId m_controlGroupId;

        private readonly List<ControlId> m_containedControlIds = new List<ControlId>();
        /// <summary>
        /// Set to null once resolved; after that no further groups can be added and the resolved
        /// array is used instead.
        /// </summary>
        private List<ControlGroupIdOrGroup> m_containedControlGroupIds = new List<ControlGroupIdOrGroup>();
        // resolved from m_containedControlGroupIds by ResolveContainedControlGroups
        private ControlGroup[] m_containedControlGroups;
        private FunctionGroup m_functionGroup;
        private bool m_applyNoFunction;

        private bool m_disconnectedFromControls;

        public ControlGroup(ControlGroupId controlGroupId)
        {
            m_controlGroupId = controlGroupId;
            m_applyNoFunction = false;
            Singleton<GroupManager>.Instance.AddControlGroup(this);
        }

        public ControlGroup(string name, AssignerRegularity regularity, int regular, int index)
            : this(new ControlGroupId(name, regularity, regular, index))
        {
        }

        public ControlGroupId Id => m_controlGroupId;

        public int NumControls => m_containedControlIds.Count;
        public int NumControlGroups
        {
            get
            {
                lock(GroupManager.GroupContentLock)
                {
                    // Before resolution the count comes from the pending entries; after resolution
                    // it comes from the array, which keeps an entry, possibly null, for each one.
                    return (m_containedControlGroups == null)
                         ? m_containedControlGroupIds.Count
                         : m_containedControlGroups.Length;
                }
            }
        }

        public bool DisconnectedFromControls => m_disconnectedFromControls;

        public IEnumerable<ControlGroupId> GetContainedControlGroupIds()
        {
            // Takes the content lock only for the count; the selections below are lazy and read
            // the fields when enumerated.
            if (NumControlGroups == 0)
            {
                return Enumerable.Empty<ControlGroupId>();
            }
            if (m_containedControlGroups != null)
            {
                return m_containedControlGroups.Where(fg => fg != null).Select(fg => fg.Id);
            }
            return m_containedControlGroupIds.Select(fgiag => (fgiag.ControlGroup == null)
                                                                    ? fgiag.ControlGroupId
                                                                    : fgiag.ControlGroup.Id);
        }

        /// <summary>
        /// Lists the controls directly contained in this group
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ControlId> GetControlIds()
        {
            return GetContainedControlIds();
        }

        /// <summary>
        /// Returns null if not currently assigned to one
        /// </summary>
        /// <returns></returns>
        public FunctionGroup GetAssignedFunctionGroup()
        {
            return m_functionGroup;
        }


        /// <summary>
        /// Add a control by name, defaulting regularity, regular and index to those of this group.
        /// </summary>
        public ControlGroup AddControl(string controlName, AssignerRegularity? regularity = null, int? regular = null, int? index = null)
        {
            AddControl(GetDefaultControlIdToAdd(controlName,
                                                regularity ?? Id.Regularity,
                                                regular ?? Id.Regular,
                                                index ?? Id.Index));
            return this;
        }

        /// <summary>
        /// Add a control to this group unless the group is already assigned.
        /// </summary>
        public ControlGroup AddControl(ControlId controlId)
        {
            lock (GroupManager.GroupContentLock)
            {
                // Contents are fixed once the group is assigned to a function group; the control
                // is dropped and only an error is traced.
                if (m_functionGroup != null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                                       "Cannot add {0} to group {1} as group already assigned",
                                       controlId,
                                       Id);
                }
                else
                {
                    m_containedControlIds.Add(controlId);
                }
            }
            return this;
        }

        private static readonly FunctionId s_noFunctionId = CommonFunctionIds.NoFunctionId;

        /// <summary>
        /// A reference rather than a value is compared in IsDummyControlId, so only this exact
        /// instance counts as the dummy.
        /// </summary>
        private static readonly ControlId s_dummyControlId
            = new ControlId("ControlGroup.DummyControlId",
                            AssignerRegularity.All,
                            0,
                            0);

        /// <summary>
        /// Add a dummy control which has no effect on other controls
        /// </summary>
        /// <returns></returns>
        public ControlGroup AddDummyControl()
        {
            AddControl(s_dummyControlId);
            return this;
        }

        /// <summary>
        /// Checks whether a control id is the designated dummy control id created by `AddDummyControl`.
        /// </summary>
        internal static bool IsDummyControlId(ControlId controlId) => ReferenceEquals(controlId, s_dummyControlId);

        /// <summary>
        /// Derived classes can override this to e.g. customize how the control gets added in terms of control location
        /// </summary>
        protected virtual ControlId GetDefaultControlIdToAdd(string controlName, AssignerRegularity regularity, int regular, int index)
        {
            return new ControlId(controlName, regularity, regular, index);
        }

        public ControlGroup AddControlGroup(string controlGroupName,
                                            AssignerRegularity? regularity = null,
                                            int? regular = null,
                                            int? index = null)
        {
            AddControlGroup(new ControlGroupId(controlGroupName,
                                               regularity ?? Id.Regularity,
                                               regular ?? Id.Regular,
                                               index ?? Id.Index));
            return this;
        }

        /// <summary>
        /// Add control group id to this control group.  The id resolves each time this
        /// control group is assigned
        /// </summary>
        /// <param name="controlGroupId"></param>
        public ControlGroup AddControlGroup(ControlGroupId controlGroupId)
        {
            AddContainedControlGroup(controlGroupId, null);
            return this;
        }

        /// <summary>
        /// Add a control group directly to this control group.
        /// </summary>
        /// <param name="controlGroup"></param>
        public ControlGroup AddControlGroup(ControlGroup controlGroup)
        {
            AddContainedControlGroup(null, controlGroup);
            return this;
        }

        void AddContainedControlGroup(ControlGroupId controlGroupId, ControlGroup controlGroup)
        {
            lock (GroupManager.GroupContentLock)
            {
                // Null means contained groups were already resolved into the array, so a late
                // addition would never be seen.
                if (m_containedControlGroupIds == null)
                {
                    // If both arguments are null this dereferences null while building the
                    // message.
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                                       "Cannot add group {0} to group {1} as it has already been processed.",
                                       controlGroupId ?? controlGroup.Id,
                                       Id);
                }
                else
                {
                    m_containedControlGroupIds.Add(new ControlGroupIdOrGroup
                    {
                        ControlGroupId = controlGroupId,
                        ControlGroup = controlGroup,
                    });
                }
            }
        }


        /// <summary>
        /// Called via FunctionGroup to assign all controls to a function group
        /// </summary>
        /// <param name="functionGroup"></param>
        internal void AssignFunctionGroup(FunctionGroup functionGroup)
        {
            lock (GroupManager.GroupContentLock)
            {
                // Reassigning the same function group does nothing, so it is not added twice to
                // that group's list.
                if (!ReferenceEquals(m_functionGroup, functionGroup))
                {
                    // clear any other assigned function or disconnect
                    m_applyNoFunction = false;
                    // Must run before the field is overwritten so the previous function group
                    // drops this control group from its list.
                    DeassignFunctionGroup();

                    m_functionGroup = functionGroup;
                    m_functionGroup.AddControlGroupToControlGroupList(this);
                }
            }
        }

        /// <summary>
        /// Removes assignment of self from a function group if assigned to one
        /// (Return to default behaviour)
        /// </summary>
        private void DeassignFunctionGroup()
        {
            lock (GroupManager.GroupContentLock)
            {
                if (m_functionGroup != null)
                {
                    m_functionGroup.RemoveControlGroupFromControlGroupList(this);
                    m_functionGroup = null;
                }
            }
        }


        /// <summary>
        /// Apply s_noFunctionId to all controls affected by this group, preventing functions from
        /// being applied
        /// </summary>
        internal void AssignNoFunctionToControls()
        {
            lock (GroupManager.GroupContentLock)
            {
                // Guard against repeated work and against recursion through nested groups that
                // share a descendant.
                if (m_applyNoFunction)
                {
                    return; // already applied
                }

                // Leaving the function group first prevents it from reapplying its functions over
                // the no-function assignments.
                DeassignFunctionGroup();

                foreach (var controlId in m_containedControlIds)
                {
                    if (!IsDummyControlId(controlId))
                    {
                        Singleton<GroupManager>.Instance.GroupContentAssigner.MakeGroupingAssignment(controlId, s_noFunctionId);
                    }
                }
                // Resolution here fixes the contained-group set for good; ids that cannot be found
                // become null entries.
                EnsureContainedGroupsResolved();
                // A null entry from a group id that failed to resolve is skipped.
                foreach (var controlGroup in m_containedControlGroups)
                {
                    controlGroup?.AssignNoFunctionToControls();
                }

                m_applyNoFunction = true;
            }
        }

        /// <summary>
        /// Called to disconnect or reconnect a control group from all its controls.  When disconnected the control group will not respond to being
        /// assigned function groups.  If assignNoFunctionOnDisconnect is true then all controls will be assigned to no function when disconnected.
        /// </summary>
        public void SetDisconnectFromControls(bool disconnect, bool assignNoFunctionOnDisconnect = false)
        {
            lock (GroupManager.GroupContentLock)
            {
                // Queued while the flag is still unchanged; requests only go to the worker queue
                // and this loop does not consult the disconnected flag.
                if (assignNoFunctionOnDisconnect && disconnect)
                {
                    // do before disconnecting so we can touch the controls
                    foreach (var controlId in m_containedControlIds)
                    {
                        if (!IsDummyControlId(controlId))
                        {
                            Singleton<GroupManager>.Instance.GroupContentAssigner.MakeGroupingAssignment(controlId, s_noFunctionId);
                        }
                    }
                }

                bool wasDisconnected = m_disconnectedFromControls;
                m_disconnectedFromControls = disconnect;
                // Reapplies only on a real transition from disconnected to connected; repeated
                // reconnect calls do nothing.
                if (wasDisconnected && !disconnect && m_functionGroup != null)
                {
                    // will cause all controls in the group to be re-assigned with the existing applied function without
                    // the need for external action
                    m_functionGroup.ApplyContainedFunctionsToControlGroup(this);
                }
                EnsureContainedGroupsResolved();
                foreach (var controlGroup in m_containedControlGroups)
                {
                    // Propagates to every nested group, so disconnecting a parent also disconnects
                    // shared child groups.
                    controlGroup?.SetDisconnectFromControls(disconnect, assignNoFunctionOnDisconnect);
                }
            }
        }

        /// <summary>
        /// Resolves all the stored ControlGroupId's stored with ControlGroups
        /// </summary>
        private void ResolveContainedControlGroups()
        {
            lock (GroupManager.GroupContentLock)
            {
                if (m_containedControlGroupIds != null)
                {
                    int num = m_containedControlGroupIds.Count;
                    m_containedControlGroups = new ControlGroup[num];
                    for (int i = 0; i < num; ++i)
                    {
                        var groupIdOrGroup = m_containedControlGroupIds[i];
                        var controlGroup = groupIdOrGroup.ControlGroup;
                        if (controlGroup == null)
                        {
                            // Looked up by id at resolution time, so the target group must already
                            // be registered with the manager.
                            controlGroup = Singleton<GroupManager>.Instance.FindControlGroup(groupIdOrGroup.ControlGroupId);
                            if (controlGroup == null)
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to find ControlGroup {0}", groupIdOrGroup.ControlGroupId);
                            }
                        }
                        m_containedControlGroups[i] = controlGroup;
                    }

                    // Resolution happens once; later additions are rejected by
                    // AddContainedControlGroup.
                    m_containedControlGroupIds = null;
                }
            }
        }

        private void EnsureContainedGroupsResolved()
        {
            // Checked outside the lock; callers here already hold the content lock, and the
            // re-check inside ResolveContainedControlGroups covers the rest.
            if (m_containedControlGroups == null)
            {
                ResolveContainedControlGroups();
            }
        }

        internal void ShowAssignments()
        {
            lock (GroupManager.GroupContentLock)
            {
                if (m_functionGroup != null)
                {
                    Console.WriteLine("Currently assigned to FunctionGroup:");
                    Console.WriteLine(" {0}", m_functionGroup.Id);
                }
                else
                {
                    if (m_applyNoFunction)
                    {
                        Console.WriteLine("Currently applying \"No Function\" to all Controls");
                    }
                    else
                    {
                        Console.WriteLine("Not currently assigned to any FunctionGroup.");
                    }
                }
            }
        }

        internal void ShowContents()
        {
            lock (GroupManager.GroupContentLock)
            {
                Console.WriteLine("Contains Controls:");
                if (m_containedControlIds.Any())
                {
                    foreach (var id in m_containedControlIds)
                    {
                        Console.WriteLine(" {0}", id);
                    }
                }
                else
                {
                    Console.WriteLine(" None");
                }

                Console.WriteLine();

                Console.WriteLine("Contains Control Groups:");
                EnsureContainedGroupsResolved();
                // Missing groups remain as null entries, so they still count and are printed as
                // MISSING.
                if (m_containedControlGroups.Any())
                {
                    foreach (var controlGroup in m_containedControlGroups)
                    {
                        Console.WriteLine(" {0}", ((controlGroup?.Id) != null) ? controlGroup.Id.ToString() : "MISSING");
                    }
                }
                else
                {
                    Console.WriteLine(" None");
                }
            }
        }

        internal IReadOnlyList<ControlId> GetContainedControlIds()
        {
            // Returns the live list, not a copy; callers see later additions and must not iterate
            // while another thread adds.
            return m_containedControlIds;
        }

        internal IReadOnlyList<ControlGroup> GetContainedControlGroups()
        {
            EnsureContainedGroupsResolved();
            return m_containedControlGroups;
        }

        internal void ShowAsTree(string spaces = "")
        {
            if (spaces.Length == 0)
            {
                Console.WriteLine();
            }

            const string indent = "    ";

            lock (GroupManager.GroupContentLock)
            {
                Console.WriteLine(spaces + Id.Name + " " + Id.Regularity + " " + Id.Regular + " " + Id.Index +
                                   " (" + NumControls + " Controls, " + NumControlGroups + " Groups)");
                if (m_containedControlIds != null)
                {
                    foreach (ControlId control in m_containedControlIds)
                    {
                        Console.WriteLine(spaces + indent + control.Name + " " + control.Regularity + " " + control.Regular + " " + control.Index);
                    }
                }

                // Unlike ShowContents this does not resolve, so groups still held only as ids are
                // counted but not printed.
                if (m_containedControlGroups != null)
                {
                    foreach (ControlGroup controlGroup in m_containedControlGroups)
                    {
                        if (controlGroup == null)
                            Console.WriteLine(@"{0}{1}MISSING", spaces, indent);
                        else
                            controlGroup.ShowAsTree(spaces + indent);
                    }
                }
            }
        }

        public override string ToString()
        {
            // The base ToString gives the type name, for example
            // "PRIRORA.AssignerGroups.ControlGroup ID: " followed by the id.
            var sb = new StringBuilder(base.ToString(), 128);
            sb.Append(" ID: ");
            sb.Append(Id);

            return sb.ToString();
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void ObjectInvariant()
        {
        }

        private class ControlGroupIdOrGroup
        {
            public ControlGroupId ControlGroupId;   // id of a control group to be added
            public ControlGroup ControlGroup;       // control group to be added

        }
    }
}
