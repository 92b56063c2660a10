/*
 * Shared base for managers that pass switch input from one function on to display-only notifier
 * functions. NotifyOfNewInput accepts only switch values and filters them by the event types given
 * at construction. Events that pass go to the subclass, which picks the target functions.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public abstract class SwitchInputNotifierManager
    {
        /// <summary>
        /// One trace source, at warning level, is shared by all managers, so their error traces are
        /// recorded.
        /// </summary>
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SwitchInputNotifierManager), SourceLevels.Warning);

        private readonly SwitchEventType[] m_notifiableSwitchEventTypes;

        /// <summary>
        /// Keyed by port regular; subclasses fill it when they register functions.
        /// </summary>
        protected Dictionary<int, SwitchValueSenderAssignerFunction> NotifierFunctionDictionary { get; } =
            new Dictionary<int, SwitchValueSenderAssignerFunction>();

        protected SwitchInputNotifierManager(SwitchEventType[] notifiableSwitchEventTypes)
        {
            m_notifiableSwitchEventTypes = notifiableSwitchEventTypes;
        }

        internal void NotifyOfNewInput(int portRegular, ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchValueEventArgs)
            {
                // A null event-type array lets every switch event type through, while an empty
                // array blocks them all.
                if (m_notifiableSwitchEventTypes == null || m_notifiableSwitchEventTypes.Contains(switchValueEventArgs.SwitchValue))
                {
                    SendSwitchNotificationViaFunctions(portRegular, switchValueEventArgs);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "NotifyOfNewInput cannot use a non-SwitchValueEventArgs type.");
            }
        }

        public abstract void AddInputNotifierFunction(SwitchValueSenderAssignerFunction notifierFunction);
        protected abstract void SendSwitchNotificationViaFunctions(int sourceRegular, SwitchValueEventArgs switchArgs);
    }
}
