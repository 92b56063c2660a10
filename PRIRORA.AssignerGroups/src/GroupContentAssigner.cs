using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AssignerGroups
{
   /// <summary>
    /// Used by Group framework to assign controls based no content changes
    /// does assignments on a single worker thread
    /// - Groups better suited to that than median's (and thus easier to be confident there are no nested assignments)
    /// - can't use background threads as we are likely going to be assigning control/function groups which don't exist on the visualizers
    /// </summary>
    internal sealed class GroupContentAssigner : IDisposable
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GroupContentAssigner");

        /// <summary>
        /// Auto-reset, so several Set calls made while the worker is busy collapse into one
        /// wake-up; the worker then drains everything queued so far in one pass.
        /// </summary>
        readonly AutoResetEvent m_waitForAssignment = new AutoResetEvent(false);
        readonly object m_makeAssignmentLock = new object();

        /// <summary>
        /// Holds control ids we wish to assign in the order they're given.
        /// Keyed by non-function-specific ControlId so we can replace them with more recent
        /// requests.
        /// </summary>
        Dictionary<ControlId, MakeAssignmentData> m_pendingAssignments;

        public GroupContentAssigner()
        {
            var thread = new Thread(MakeAssignmentsForGroupingThread)
            {
                IsBackground = true,
                Name = "Grouping Make Assignment",
                Priority = ThreadPriority.Normal
            };

            ThreadManager.Add(thread);

            thread.Start();
        }

        public void MakeGroupingAssignment(ControlId controlId, FunctionId functionId)
        {
            var mad = new MakeAssignmentData(controlId, functionId);

            // Only the pending dictionary is guarded here; the assignment itself runs outside this
            // lock on the worker thread.
            lock (m_makeAssignmentLock)
            {
                // if we already have an assignment pending for this control, update it rather than queuing a full new one
                if (m_pendingAssignments != null && m_pendingAssignments.ContainsKey(controlId))
                {
                    // A newer request for the same control replaces the older one, so only the
                    // latest function per control is ever applied.
                    m_pendingAssignments[controlId] = mad;
                }
                else
                {
                    // The worker takes the whole dictionary and sets the field to null, so a fresh
                    // one is created on the first request after each drain.
                    if (m_pendingAssignments == null)
                        m_pendingAssignments = new Dictionary<ControlId, MakeAssignmentData>();
                    m_pendingAssignments.Add(controlId, mad);
                }
            }
            // Signalled after releasing the lock so the woken worker can take the lock at once.
            m_waitForAssignment.Set();
        }

        private void MakeAssignmentsForGroupingThread()
        {
            // Shutdown is only checked after a wake-up, so the loop exits on the next signal once
            // shutdown has begun.
            ThreadManager.Add();

            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                m_waitForAssignment.WaitOne();

                Dictionary<ControlId, MakeAssignmentData> current;
                lock (m_makeAssignmentLock)
                {
                    // Swapping out the dictionary under the lock lets new requests queue while
                    // this batch is being assigned.
                    current = m_pendingAssignments;
                    m_pendingAssignments = null;
                }
                // A signal can arrive after its requests were already taken by an earlier pass,
                // leaving nothing to do.
                if (current == null)
                    continue;

                foreach (var kv in current)
                {
                    try
                    {
                        var controlId = kv.Value.ControlId;
                        var functionId = kv.Value.FunctionId;

                        Assigner.TheAssigner.AssignById(controlId, functionId);
                    }
                    catch (Exception e)
                    {
                        // One failing assignment is logged and the rest of the batch still runs,
                        // unless the process is set to terminate on unhandled exceptions, in which
                        // case this thread ends.
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Assignment failed with {0}", e);
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                            throw;
                    }
                }
            }
        }

        private class MakeAssignmentData
        {
            public MakeAssignmentData(ControlId controlId, FunctionId functionId)
            {
                ControlId = controlId;
                FunctionId = functionId;
            }

            public ControlId ControlId { get; }
            public FunctionId FunctionId { get; }
        }

        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public void Dispose()
        {
            m_waitForAssignment?.Dispose();
        }
    }
}
