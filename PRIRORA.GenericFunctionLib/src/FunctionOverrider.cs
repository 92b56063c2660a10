using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Reference-counted restriction: many sources can apply the same restriction, but Activate
    /// runs only for the first and Deactivate only when the last is removed.
    /// </summary>
    public abstract class FunctionOverrider
    {
        // Only used for diags
        private readonly string m_diagLabel;

        // Lock object, private access only
        private readonly object m_activeSourceLock = new object();
        // The set of active overrider sources.
        private readonly HashSet<object> m_activeOverrideSources = new HashSet<object>();

        protected FunctionOverrider(string diagLabel)
        {
            m_diagLabel = diagLabel;
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(FunctionOverrider), SourceLevels.Information);

        /// <summary>
        /// Applying twice from the same source counts once, so one RemoveRestriction from that
        /// source is enough to release it.
        /// </summary>
        public void ApplyRestriction(object source)
        {
            bool activateRestriction;
            lock (m_activeSourceLock)
            {
                // The HashSet returns true if it wasn't already there
                activateRestriction = m_activeOverrideSources.Add(source);
                if (!activateRestriction)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, "ApplyRestriction: {0} already restricted by {1}", m_diagLabel, source);
                }
                else
                {
                    // We're about to activate the restriction if this is the first active source, otherwise
                    // we're done - restriction will already be active
                    activateRestriction = m_activeOverrideSources.Count == 1;
                }
            }

            // Activation runs outside the lock so the subclass callback cannot deadlock against
            // another thread applying or removing a source.
            s_trace.TraceEvent(TraceEventType.Verbose, "ApplyRestriction of {0} by {1}, activating: {2}", m_diagLabel, source, activateRestriction);
            if (activateRestriction)
            {
                ActivateRestriction();
            }
        }

        /// <summary>
        /// Removing a source that never applied is ignored and never deactivates a restriction held
        /// by others.
        /// </summary>
        public void RemoveRestriction(object source)
        {
            // Remove takes care of only removing an active source
            bool deactivateRestriction;
            lock (m_activeSourceLock)
            {
                if (!m_activeOverrideSources.Remove(source))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, "RemoveRestriction: {0} wasn't previously restricted by {1}", m_diagLabel, source);
                    deactivateRestriction = false;
                }
                else
                {
                    deactivateRestriction = m_activeOverrideSources.Count == 0;
                }
            }

            s_trace.TraceEvent(TraceEventType.Verbose, "RemoveRestriction of {0} by {1}, deactivating: {2}", m_diagLabel, source, deactivateRestriction);
            if (deactivateRestriction)
            {
                DeactivateRestriction();
            }
        }

        /// <summary>
        /// Called only on the transition from zero to one active source.
        /// </summary>
        protected abstract void ActivateRestriction();

        /// <summary>
        /// Called only on the transition from one to zero active sources.
        /// </summary>
        protected abstract void DeactivateRestriction();
    }
}
