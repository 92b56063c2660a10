/*
 * Keeps one table of control groups and one of function groups, keyed by their ids and read and
 * written only under GroupContentLock. Groups are added and found by id through the Add and Find
 * methods, and Assign hands a control group either a function group or No Function. The private
 * constructor adds the Groups List and Show commands to the interpreter. Their handlers read the
 * tables under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AssignerGroups;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Knows every control group and function group by id, assigns function groups to control
    /// groups, and hands the groups the worker that makes their controls' assignments. Its
    /// "Groups" level lists and shows them.
    /// </summary>
    public class GroupManager : Singleton<GroupManager>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GroupManager");

        /// <summary>
        /// Guards the contents of every group and the manager's tables.
        /// </summary>
        public static readonly object GroupContentLock = new object();

        /// <summary>
        /// Ids compare by concrete type, name, regularity, regular and index, so groups that differ
        /// only in index are separate entries.
        /// </summary>
        private readonly Dictionary<ControlGroupId, ControlGroup> m_controlGroups = new Dictionary<ControlGroupId, ControlGroup>();
        private readonly Dictionary<FunctionGroupId, FunctionGroup> m_functionGroups = new Dictionary<FunctionGroupId, FunctionGroup>();

        private GroupManager()
        {
            var level = Interp.Instance.FindOrAddLevel("Groups", "Control and function groups");
            level.AddCmd(new Cmd("List", "List all control and function groups", ListGroups));
            level.AddCmd(new Cmd("Show", "Show <name>: contents and assignments of the groups of that name", ShowGroups));
        }

        internal GroupContentAssigner GroupContentAssigner { get; } = new GroupContentAssigner();

        /// <summary>
        /// A second group with the same id is refused; the first stays.
        /// </summary>
        public void AddControlGroup(ControlGroup controlGroup)
        {
            lock (GroupContentLock)
            {
                // TryAdd keeps the existing entry on a duplicate key. The clash is only traced, so
                // the caller gets no result or exception telling it the group was dropped.
                if (!m_controlGroups.TryAdd(controlGroup.Id, controlGroup))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "ControlGroup {0} already exists", controlGroup.Id);
                }
            }
        }

        public ControlGroup FindControlGroup(ControlGroupId controlGroupId)
        {
            lock (GroupContentLock)
            {
                // An unknown id gives null rather than an exception, so callers must check.
                return m_controlGroups.TryGetValue(controlGroupId, out var controlGroup) ? controlGroup : null;
            }
        }

        public void AddFunctionGroup(FunctionGroup functionGroup)
        {
            lock (GroupContentLock)
            {
                if (!m_functionGroups.TryAdd(functionGroup.Id, functionGroup))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "FunctionGroup {0} already exists", functionGroup.Id);
                }
            }
        }

        public FunctionGroup FindFunctionGroup(FunctionGroupId functionGroupId)
        {
            lock (GroupContentLock)
            {
                return m_functionGroups.TryGetValue(functionGroupId, out var functionGroup) ? functionGroup : null;
            }
        }

        /// <summary>
        /// Assigns the function group's functions (and its sub-groups') to the control group's
        /// controls; a null function group puts "No Function" on all of them.
        /// </summary>
        public void Assign(ControlGroup controlGroup, FunctionGroup functionGroup)
        {
            // Assign takes no lock itself, and it passes the groups straight on.
            if (functionGroup == null)
            {
                controlGroup.AssignNoFunctionToControls();
            }
            else
            {
                controlGroup.AssignFunctionGroup(functionGroup);
            }
        }

        private void ListGroups()
        {
            lock (GroupContentLock)
            {
                Console.WriteLine("Control Groups:");
                // Keys print through GroupId.ToString, for example: Name:"Main" Regularity:Global
                // Regular:0 Index:1. Dictionary order is not guaranteed.
                foreach (var id in m_controlGroups.Keys)
                {
                    Console.WriteLine(" {0}", id);
                }
                Console.WriteLine("Function Groups:");
                foreach (var id in m_functionGroups.Keys)
                {
                    Console.WriteLine(" {0}", id);
                }
            }
        }

        private void ShowGroups()
        {
            // The next token is the name, and it is matched exactly against Id.Name. Groups of
            // every regularity, regular and index with that name are shown.
            var name = Interp.Instance.GetToken();
            List<ControlGroup> controlGroups;
            List<FunctionGroup> functionGroups;
            // Matches are copied to lists under the lock, so the printing and Show calls below run
            // with the lock released.
            lock (GroupContentLock)
            {
                controlGroups = m_controlGroups.Values.Where(g => g.Id.Name == name).ToList();
                functionGroups = m_functionGroups.Values.Where(g => g.Id.Name == name).ToList();
            }
            // When neither list has a match, only this message prints, and both loops below do
            // nothing.
            if (controlGroups.Count == 0 && functionGroups.Count == 0)
            {
                Console.WriteLine("No group named \"{0}\"", name);
            }
            foreach (var controlGroup in controlGroups)
            {
                Console.WriteLine(controlGroup);
                controlGroup.ShowContents();
                controlGroup.ShowAssignments();
                controlGroup.ShowAsTree();
            }
            foreach (var functionGroup in functionGroups)
            {
                Console.WriteLine(functionGroup);
                functionGroup.ShowInfo();
                functionGroup.ShowContents();
                functionGroup.ShowSwapPoints();
                functionGroup.ShowAssignments();
                functionGroup.ShowAsTree();
            }
        }
    }
}
