/*
 * Each function group holds an ordered list of function ids and an ordered list of sub-groups, and
 * pushes both onto control groups by position. When a control group is added through
 * AddControlGroupToControlGroupList, control i receives function i, and each nested control group
 * is handed to GroupManager.Assign with the sub-group at the same position. Sub-groups are kept as
 * ids or references until first needed, then resolved once into an array, after which no more
 * sub-groups can be added. Swap points name positions in that array, and Swap replaces the group
 * there and re-applies sub-groups to every tracked control group. A single shared blank group
 * assigns NoFunctionId everywhere, blanks nested control groups, and is never tracked. All shared
 * content is guarded by GroupManager.GroupContentLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    public class FunctionGroup
    {
        private readonly FunctionGroupId m_functionGroupId;

        /// <summary>
        /// Resolved sub-groups, null until EnsureContainedGroupsResolved first runs; a slot stays
        /// null where an id could not be found or where null was swapped in.
        /// </summary>
        private FunctionGroup[] m_containedFunctionGroups;

        /// <summary>
        /// Swap point name to position in the sub-group list, created on the first named add, so
        /// null means the group has no swap points.
        /// </summary>
        private Dictionary<string, int> m_swapPoints;

        public FunctionId NoFunctionId => s_noFunctionId;

        private static readonly FunctionId s_noFunctionId = AssignerLib.CommonFunctionIds.NoFunctionId;

        public static readonly FunctionGroupId BlankFunctionGroupId =
            new FunctionGroupId("BlankFunctionGroup", AssignerRegularity.Back, 0, 0);

        /// <summary>
        /// The one shared blank group; IsBlankFunctionGroup recognises it by reference, so any
        /// other group built with BlankFunctionGroupId is an ordinary group.
        /// </summary>
        private static readonly FunctionGroup s_blankFunctionGroup = new FunctionGroup(BlankFunctionGroupId);

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FunctionGroup");

        public FunctionGroupId Id => m_functionGroupId;

        public int NumFunctions => m_containedFunctionIds.Count;

        public int NumFunctionGroups
        {
            get
            {
                lock (GroupManager.GroupContentLock)
                {
                    // Counts whichever store is live: the pending list before resolution, the
                    // array after it, which may include null slots.
                    return m_containedFunctionGroups == null
                        ? m_containedFunctionGroupIds.Count
                        : m_containedFunctionGroups.Length;
                }
            }
        }

        public IEnumerable<FunctionGroupId> GetContainedFunctionGroupIds()
        {
            // Positions are kept in order; after resolution a null slot yields a null id, while
            // before it an entry given by reference reports that group's own id.
            if (NumFunctionGroups == 0) return Enumerable.Empty<FunctionGroupId>();

            if (m_containedFunctionGroups != null) return m_containedFunctionGroups.Select(fg => fg?.Id);

            return m_containedFunctionGroupIds.Select(fgiag => fgiag.FunctionGroup == null ? fgiag.FunctionGroupId : fgiag.FunctionGroup.Id);
        }

        /// <summary>
        /// Linear reverse lookup; each position carries at most one name, because every name is
        /// added at a fresh last position and duplicate names are rejected, so the first match is
        /// the only one. Returns an empty string when there are no swap points or none at that
        /// index.
        /// </summary>
        public string GetSwapPointKeyForIndex(int index)
        {
            if (m_swapPoints != null)
                foreach (var swapPoint in m_swapPoints.Where(swapPoint => swapPoint.Value == index))
                    return swapPoint.Key;
            return string.Empty;
        }
        /// <summary>
        /// Returns the live dictionary, which is null until the first named sub-group is added.
        /// </summary>
        public Dictionary<string, int> GetSwapPoints() { return m_swapPoints; }

        /// <summary>
        /// Functions are returned after MapFunctionId, so a derived class's mapping shows here.
        /// </summary>
        public IEnumerable<FunctionId> GetFunctionIds() => GetFunctionIdsToAssign();

        public IEnumerable<ControlGroup> GetControlGroups() { return m_controlGroups; }

        [Conditional("DEBUG")]
        private void ObjectInvariant()
        {
        }

        /// <summary>
        /// Order matters: the function at position i goes to control i of every assigned control
        /// group.
        /// </summary>
        private readonly List<FunctionId> m_containedFunctionIds = new List<FunctionId>();

        /// <summary>
        /// Each entry has exactly one side set: an id to be looked up at resolution, or a group
        /// given directly.
        /// </summary>
        private class FunctionGroupIdOrGroup
        {
            public FunctionGroupId FunctionGroupId;
            public FunctionGroup FunctionGroup;
        }
        /// <summary>
        /// Set to null by ResolveContainedFunctionGroups, and that null is what makes
        /// AddContainedFunctionGroup reject later adds.
        /// </summary>
        private List<FunctionGroupIdOrGroup> m_containedFunctionGroupIds = new List<FunctionGroupIdOrGroup>();

        /// <summary>
        /// Control groups this group is currently assigned to; the blank group never adds to it.
        /// </summary>
        private readonly List<ControlGroup> m_controlGroups = new List<ControlGroup>();

        public FunctionGroup(FunctionGroupId functionGroupId)
        {
            m_functionGroupId = functionGroupId;

            // Every new group, including the static blank group, registers itself with the
            // GroupManager singleton at construction.
            Singleton<GroupManager>.Instance.AddFunctionGroup(this);
        }

        public FunctionGroup(string name, AssignerRegularity regularity, int regular, int index)
            : this(new FunctionGroupId(name, regularity, regular, index))
        {
        }

        /// <summary>
        /// Omitted values default to this group's own id; for example, AddFunction("X") on a group
        /// with Regular 2 and Index 4 creates FunctionId("X", Id.Regularity, 2, 4).
        /// </summary>
        public FunctionGroup AddFunction(string functionName, AssignerRegularity? regularity = null, int? regular = null, int? index = null)
        {
            AddFunction(new FunctionId(functionName, regularity ?? Id.Regularity, regular ?? Id.Regular, index ?? Id.Index));
            return this;
        }
        public FunctionGroup AddFunction(FunctionId functionId)
        {
            lock (GroupManager.GroupContentLock)
            {
                // Once a control group is tracked the function list is frozen; the add is logged
                // and dropped, because the count would no longer match that control group's
                // control count.
                if (m_controlGroups.Count > 0)
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                        0,
                        "Cannot add {0} to group {1} as group already assigned", functionId, Id);
                    return this;
                }

                m_containedFunctionIds.Add(functionId.Intern());
            }
            return this;
        }

        /// <summary>
        /// Omitted values default to this group's own id, as in AddFunction.
        /// </summary>
        public FunctionGroup AddFunctionGroup(string functionGroupName, AssignerRegularity? regularity = null, int? regular = null, int? index = null, string swapPoint = null)
        {
            AddFunctionGroup(new FunctionGroupId(functionGroupName, regularity ?? Id.Regularity, regular ?? Id.Regular, index ?? Id.Index), swapPoint);
            return this;
        }

        public FunctionGroup AddFunctionGroup(FunctionGroupId functionGroupId, string swapPoint = null)
        {
            AddContainedFunctionGroup(functionGroupId, null, swapPoint);
            return this;
        }

        public FunctionGroup AddFunctionGroup(FunctionGroup functionGroup, string swapPoint = null)
        {
            AddContainedFunctionGroup(null, functionGroup, swapPoint);
            return this;
        }

        public FunctionGroup AddBlankFunctionGroup(string swapPoint = null)
        {
            AddContainedFunctionGroup(null, s_blankFunctionGroup, swapPoint);
            return this;
        }

        /// <summary>
        /// The new entry's position is its index in the pending list, and the optional swap point
        /// names that position.
        /// </summary>
        private void AddContainedFunctionGroup(FunctionGroupId functionGroupId, FunctionGroup functionGroup, string swapPoint)
        {
            lock (GroupManager.GroupContentLock)
            {
                // A null pending list means resolution has already happened; the add is logged and
                // the group is left unchanged.
                if (m_containedFunctionGroupIds == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Cannot add group {0} to group {1} as it has already been processed.", functionGroupId ?? functionGroup.Id, Id);
                    return;
                }

                m_containedFunctionGroupIds.Add(new FunctionGroupIdOrGroup{FunctionGroupId = functionGroupId, FunctionGroup = functionGroup});

                // If this Group Id has a swap point name attached, associate the Group Id with that name.
                if (swapPoint != null)
                {
                    // If we haven't already created the structure to hold the swap points, create them now.
                    if (m_swapPoints == null)
                    {
                        m_swapPoints = new Dictionary<string, int>();
                    }

                    // The swap point name is attached to the Function Group Id we last added, so that's
                    // always the one at the end of the Function Group Id array.
                    var index = m_containedFunctionGroupIds.Count - 1;

                    // If we find any problem adding this swap point, tell the user, but don't stop Ssait
                    // because it doesn't cause any errors per se, just that they won't be able to swap this Group Id
                    // with a different one later on.
                    try
                    {
                        // A duplicate name makes Dictionary.Add throw, and it is caught so the
                        // sub-group stays added without the name; for example, "A" added at
                        // position 0 and again at position 1 leaves "A" pointing at 0.
                        m_swapPoints.Add(swapPoint, index);
                    }
                    catch (ArgumentException)
                    {
                        s_trace.TraceEvent(TraceEventType.Error,
                            0,
                            "Failed to add swap point {0} to FunctionGroup {1} as it's a duplicate.", swapPoint, Id);
                    }
                }
            }
        }

        /// <summary>
        /// Lazy sequence passed through the virtual MapFunctionId; callers that index it
        /// materialise it first.
        /// </summary>
        private IEnumerable<FunctionId> GetFunctionIdsToAssign()
        {
            return m_containedFunctionIds.Select(MapFunctionId);
        }

        private static bool IsBlankFunctionGroup(FunctionGroup functionGroup)
        {
            return functionGroup == s_blankFunctionGroup;
        }
        private bool IsBlankFunctionGroup()
        {
            return IsBlankFunctionGroup(this);
        }

        /// <summary>
        /// The group is recorded first and then applied; the blank group is applied but not
        /// recorded, so Swap never re-applies through it.
        /// </summary>
        internal void AddControlGroupToControlGroupList(ControlGroup controlGroup)
        {
            if (!IsBlankFunctionGroup(this))
            {
                lock (GroupManager.GroupContentLock)
                {
                    m_controlGroups.Add(controlGroup);
                }
            }

            ApplyGroupToControlGroup(controlGroup);
        }

        /// <summary>
        /// Only stops tracking the control group; functions already assigned to its controls are
        /// not undone here.
        /// </summary>
        internal void RemoveControlGroupFromControlGroupList(ControlGroup controlGroup)
        {
            if (!IsBlankFunctionGroup(this))
            {
                lock (GroupManager.GroupContentLock)
                {
                    m_controlGroups.Remove(controlGroup);
                }
            }
        }
        /// <summary>
        /// Pairs function i with control i through GroupContentAssigner; for the blank group, every
        /// control gets NoFunctionId instead.
        /// </summary>
        internal void ApplyContainedFunctionsToControlGroup(ControlGroup controlGroup)
        {
            // Get this here rather than repeatedly inside the loop.
            var isBlankFunctionGroup = IsBlankFunctionGroup();

            // The blank group skips the count check because it needs no functions; otherwise, for
            // example, 3 functions against 4 controls logs an error and assigns nothing.
            if ((NumFunctions != controlGroup.NumControls) && !isBlankFunctionGroup)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    0,
                    "FunctionGroup {0} has {1} Function(s), ControlGroup {2} needs {3}",
                    Id, NumFunctions, controlGroup.Id, controlGroup.NumControls);
                return;
            }

            // A disconnected control group gets no assignments and no error.
            if (!controlGroup.DisconnectedFromControls)
            {
                var containedControlIds = controlGroup.GetContainedControlIds();
                // Materialised once so MapFunctionId runs once per function and positions can be
                // indexed.
                var functionIdsToAssign = isBlankFunctionGroup ? null : GetFunctionIdsToAssign().ToArray();
                for (var functionIndex = 0; functionIndex < containedControlIds.Count; functionIndex++)
                {
                    // Allow dummy Controls e.g. as placeholders corresponding to
                    // intermediate ControlGroups.
                    var controlId = containedControlIds[functionIndex];
                    // Skipping a dummy control still uses up its position, so later controls stay
                    // aligned with their functions.
                    if (ControlGroup.IsDummyControlId(controlId))
                        continue;

                    Singleton<GroupManager>.Instance.GroupContentAssigner.MakeGroupingAssignment(
                        controlId, isBlankFunctionGroup ? NoFunctionId : functionIdsToAssign[functionIndex]);
                }
            }
        }

        /// <summary>
        /// Resolves sub-groups, checks that the counts match, then assigns each nested control
        /// group its paired function group through GroupManager.Assign.
        /// </summary>
        private void ApplyContainedGroupsToControlGroup(ControlGroup controlGroup)
        {
            // Ensure the Groups contained by this Group are resolved.
            EnsureContainedGroupsResolved();

            // Get this here rather than repeatedly inside the loop.
            var isBlankFunctionGroup = IsBlankFunctionGroup();

            // The ControlGroup and its containing sub-groups must match up exactly in terms of types.
            // Checking the types themselves can be a bit awkward using the type system (e.g. an unconnected ControlGroup,
            // which has a fixed number of dummy Control objects, so can be considered a "PureControlGroup".
            // Instead, just check for mismatching counts of the Control Groups and Function Groups.
            if ((NumFunctionGroups != controlGroup.NumControlGroups) && !isBlankFunctionGroup)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    0,
                    "FunctionGroup {0} has {1} group(s), ControlGroup {2} needs {3}",
                    Id, NumFunctionGroups, controlGroup.Id, controlGroup.NumControlGroups);
                return;
            }

            var containedControlGroups = controlGroup.GetContainedControlGroups();

            // Inside the blank group every nested control group is given the blank group, whatever
            // its own shape.
            if (isBlankFunctionGroup)
            {
                // If we're inside a blank function group, recursively blank out all sub-groups,
                // both Control and Function groups.
                foreach (var controlGroupToBlank in containedControlGroups)
                {
                    Singleton<GroupManager>.Instance.Assign(controlGroupToBlank, s_blankFunctionGroup);
                }
            }
            else
            {
                // Zip stops at the shorter sequence, and the counts were checked equal above, so
                // every position is paired; either side may be null.
                var controlAndFunctionGroupPairs = containedControlGroups
                    .Zip(m_containedFunctionGroups,
                        (containedControlGroup, containedFunctionGroup) => new
                        { containedControlGroup, containedFunctionGroup });

                // First check that all the contained Control and Function Groups match up.
                var haveMissingControlGroup = false;
                var haveMissingFunctionGroup = false;

                // Pairs with a null side are skipped while the others are still assigned, and one
                // summary error follows; when both sides are null only the control side is flagged
                // for that pair.
                foreach (var controlAndFunctionGroupPair in controlAndFunctionGroupPairs)
                {
                    if (controlAndFunctionGroupPair.containedControlGroup == null)
                    {
                        haveMissingControlGroup = true;
                    }
                    else if (controlAndFunctionGroupPair.containedFunctionGroup == null)
                    {
                        haveMissingFunctionGroup = true;
                    }
                    else
                    {
                        Singleton<GroupManager>.Instance.Assign(controlAndFunctionGroupPair.containedControlGroup,
                            controlAndFunctionGroupPair.containedFunctionGroup);
                    }
                }

                // Now, check that we found no missing contained groups.
                if (haveMissingControlGroup | haveMissingFunctionGroup)
                {
                    // The message names "Function and Control", "Control" or "Function", depending
                    // on which flags were set.
                    s_trace.TraceEvent(TraceEventType.Error,
                        0,
                        "Missing {0} Group(s) whilst assigning {1} to {2}",
                        haveMissingControlGroup ? (haveMissingFunctionGroup ? "Function and Control" : "Control") : "Function",
                        Id,
                        controlGroup.Id);
                }
            }
        }

        /// <summary>
        /// Own functions go first, then sub-groups; a function count mismatch returns early inside
        /// the first call but does not stop the sub-group step.
        /// </summary>
        private void ApplyGroupToControlGroup(ControlGroup controlGroup)
        {
            // First assign the Functions this Group itself contains to the ControlGroup.
            ApplyContainedFunctionsToControlGroup(controlGroup);

            // Then, assign each of the Functions the sub-groups contain to their corresponding
            // sub-groups in the ControlGroup.
            ApplyContainedGroupsToControlGroup(controlGroup);
        }

        /// <summary>
        /// Used after Swap changes a slot, so every tracked control group picks up the new
        /// sub-group.
        /// </summary>
        private void ApplyContainedGroupsToAllControlGroups()
        {
            foreach (var usedControlGroup in m_controlGroups)
            {
                ApplyContainedGroupsToControlGroup(usedControlGroup);
            }
        }

        /// <summary>
        /// Re-applies only this group's own functions, not its sub-groups, to every tracked control
        /// group.
        /// </summary>
        protected void ApplyContainedFunctionsToAllControlGroups()
        {
            // First assign the Functions this Group itself contains to any ControlGroups we may be inserted into.
            foreach (var usedControlGroup in m_controlGroups)
            {
                ApplyContainedFunctionsToControlGroup(usedControlGroup);
            }
        }

        /// <summary>
        /// Runs under the content lock; a missing swap point dictionary or an unknown name is
        /// logged and nothing changes.
        /// </summary>
        public void Swap(string swapPoint, FunctionGroup newContainedGroup)
        {
            lock (GroupManager.GroupContentLock)
            {
                if (m_swapPoints == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                        0,
                        "FunctionGroup {0} doesn't contain any SwapPoints, so failed to find SwapPoint \"{1}\"", Id, swapPoint);
                    return;
                }

                if (!m_swapPoints.TryGetValue(swapPoint, out var containedGroupIndex))
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                        0,
                        "Swap failed to find SwapPoint \"{0}\" in FunctionGroup {1}", swapPoint, Id);
                    return;
                }

                // A null group is logged but not rejected, so it is stored, and later pairings at
                // that position count as a missing Function group.
                if (newContainedGroup == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                        0,
                        "Swapping NULL into SwapPoint \"{0}\" of group {1}", swapPoint, Id);
                }

                // Swap point indices refer to the resolved array, so resolution must happen first;
                // it also stops further sub-group adds.
                EnsureContainedGroupsResolved();

                // Reference comparison: swapping in the group already there does nothing and skips
                // the re-apply to every control group.
                if (m_containedFunctionGroups[containedGroupIndex] != newContainedGroup)
                {
                    m_containedFunctionGroups[containedGroupIndex] = newContainedGroup;

                    ApplyContainedGroupsToAllControlGroups();
                }
            }
        }

        public void Swap(string swapPoint, FunctionGroupId newContainedGroupId)
        {
            // If the lookup fails the error is logged and null is still passed on, which the other
            // overload logs again.
            var foundFunctionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(newContainedGroupId);
            if (foundFunctionGroup == null)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    0,
                    "Swap failed to find specified FunctionGroup: {0}", newContainedGroupId);
            }
            Swap(swapPoint, foundFunctionGroup);
        }

        /// <summary>
        /// Hook for derived groups to rewrite a function id before it is assigned or shown; the
        /// base returns it unchanged.
        /// </summary>
        protected virtual FunctionId MapFunctionId(FunctionId functionIdFromGroup)
        {
            return functionIdFromGroup;
        }

        /// <summary>
        /// One-time conversion of the pending list into the array: a direct reference is used when
        /// given, otherwise the id is looked up. Unfound slots stay null so positions and swap
        /// point indices stay aligned, then the pending list is dropped to mark resolution as done.
        /// </summary>
        private void ResolveContainedFunctionGroups()
        {
            lock (GroupManager.GroupContentLock)
            {
                if (m_containedFunctionGroupIds != null)
                {
                    var containedFunctionGroupCount = m_containedFunctionGroupIds.Count;
                    m_containedFunctionGroups = new FunctionGroup[containedFunctionGroupCount];
                    for (var loop = 0; loop < containedFunctionGroupCount; loop++)
                    {
                        var us = m_containedFunctionGroupIds[loop];
                        var containedFunctionGroup = us.FunctionGroup;
                        if (containedFunctionGroup == null)
                        {
                            containedFunctionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(us.FunctionGroupId);
                            if (containedFunctionGroup == null)
                            {
                                s_trace.TraceEvent(TraceEventType.Error,
                                    0,
                                    "Failed to find FunctionGroup {0}", us.FunctionGroupId);
                            }
                        }
                        m_containedFunctionGroups[loop] = containedFunctionGroup;
                    }

                    m_containedFunctionGroupIds = null;
                }
            }
        }

        private void EnsureContainedGroupsResolved()
        {
            // Checked without the lock, but ResolveContainedFunctionGroups checks the pending list
            // again inside it, so a second concurrent caller finds it null and does nothing.
            if (m_containedFunctionGroups == null)
            {
                ResolveContainedFunctionGroups();
            }
        }

        protected internal virtual void ShowInfo()
        {
            Console.WriteLine("FunctionGroup Type: {0}", GetType());
        }

        /// <summary>
        /// An empty list is normal for the blank group, so its message differs; a non-empty list on
        /// the blank group is reported as an error.
        /// </summary>
        internal void ShowAssignments()
        {
            lock (GroupManager.GroupContentLock)
            {
                Console.WriteLine("Currently assigned to ControlGroup(s):");

                if (m_controlGroups.Count == 0)
                {
                    Console.WriteLine(IsBlankFunctionGroup()
                        ? " **BlankFunctionGroup doesn't track assigned ControlGroup(s)**"
                        : " None");
                    return;
                }

                foreach (var controlInstance in m_controlGroups)
                {
                    Console.WriteLine(" {0}", controlInstance.Id);
                }
                if (IsBlankFunctionGroup())
                {
                    Console.WriteLine(" Error - BlankFunctionGroup shouldn't be tracking assigned ControlGroup(s)");
                }
            }
        }

        internal void ShowContents()
        {
            lock (GroupManager.GroupContentLock)
            {
                Console.WriteLine("Contains Functions:");

                if (!m_containedFunctionIds.Any())
                {
                    Console.WriteLine(" None");
                }
                else
                {
                    foreach (var functionId in m_containedFunctionIds)
                    {
                        Console.WriteLine(" {0}", functionId);
                        // The mapped id is printed only when MapFunctionId changed it.
                        if (!functionId.Equals(MapFunctionId(functionId)))
                        {
                            Console.WriteLine("  (mapped to {0})", MapFunctionId(functionId));
                        }
                    }
                }
                Console.WriteLine();
                Console.WriteLine("Contains Function Groups:");

                // Displaying the contents resolves sub-groups, so after this call no more
                // sub-groups can be added.
                EnsureContainedGroupsResolved();
                if (!m_containedFunctionGroups.Any())
                {
                    Console.WriteLine(" None");
                    return;
                }

                var curPos = 0;
                while (curPos < m_containedFunctionGroups.Length)
                {
                    var curFunctionGroup = m_containedFunctionGroups[curPos];
                    var swapPointString = string.Empty;
                    if (m_swapPoints != null && m_swapPoints.Any(curSwapPoint => curSwapPoint.Value == curPos))
                    {
                        var curSwapPointEntry = m_swapPoints.First(curSwapPoint => curSwapPoint.Value == curPos);
                        swapPointString = " (SwapPoint \"" + curSwapPointEntry.Key + "\")";
                    }

                    // Null slots, whether unresolved or swapped in as null, print as MISSING.
                    Console.WriteLine(@" {0}{1}", curFunctionGroup?.Id != null ? curFunctionGroup.Id.ToString() : "MISSING", swapPointString);

                    curPos++;
                }
            }
        }

        internal void ShowSwapPoints()
        {
            lock (GroupManager.GroupContentLock)
            {
                Console.WriteLine("Contains Swap Points:");

                if (m_swapPoints == null || !m_swapPoints.Any())
                {
                    Console.WriteLine(" None");
                    return;
                }

                // Note that we don't actually need to resolve the FunctionGroups at this point. But, if we've
                // already tried to do so, we want to be able to show what we ended up resolving to,
                // so ensure we have done it at this point.
                EnsureContainedGroupsResolved();

                foreach (var swapPointEntry in m_swapPoints)
                {
                    // The current group is printed through its ToString, which gives the type name
                    // and id.
                    Console.WriteLine(" \"{0}\", pos {1}, currently {2}", swapPointEntry.Key, swapPointEntry.Value,
                        m_containedFunctionGroups[swapPointEntry.Value]);
                }
            }
        }

        /// <summary>
        /// Recursive dump, indenting four more spaces per level, with a blank line before the
        /// top-level call; it does not resolve, so sub-groups are listed only when the array
        /// already exists, although the header count still includes pending ones.
        /// </summary>
        internal void ShowAsTree(string spaces = "")
        {
            if (spaces.Length == 0)
                Console.WriteLine();

            const string indent = @"    ";

            lock (GroupManager.GroupContentLock)
            {
                Console.WriteLine(@"{0}{1} {2} {3} {4} ({5} Functions, {6} Groups)", spaces, Id.Name,
                    Id.Regularity, Id.Regular, Id.Index, NumFunctions, NumFunctionGroups);

                if (m_containedFunctionIds != null)
                {
                    foreach (var curFunctionId in m_containedFunctionIds)
                    {
                        Console.WriteLine(@"{0}{1}{2} {3} {4} {5}", spaces, indent, curFunctionId.Name,
                            curFunctionId.Regularity, curFunctionId.Regular, curFunctionId.Index);
                    }
                }

                if (m_containedFunctionGroups != null)
                {
                    foreach (var curFunctionGroup in m_containedFunctionGroups)
                    {
                        if (curFunctionGroup == null)
                            Console.WriteLine(@"{0}{1}MISSING", spaces, indent);
                        else
                            curFunctionGroup.ShowAsTree(spaces + indent);
                    }
                }
            }
        }

        public override string ToString()
        {
            // Base object text, which is the type name, followed by " ID: " and the id.
            var returnString = new StringBuilder(base.ToString(), 128);
            returnString.Append(" ID: ").Append(Id);

            return returnString.ToString();
        }
    }
}
