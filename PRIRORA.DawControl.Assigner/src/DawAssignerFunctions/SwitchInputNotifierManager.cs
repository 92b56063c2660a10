/*
 * Abstract base for managers that relay switch input to other functions. NotifyOfNewInput accepts
 * only switch args, filters them against the configured event types and hands the accepted ones to
 * the subclass's SendSwitchNotificationViaFunctions. Subclasses register notifier functions, keyed
 * by regular, in the shared dictionary.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public abstract class SwitchInputNotifierManager
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SwitchInputNotifierManager", SourceLevels.Warning);

        protected SwitchInputNotifierManager(SwitchEventType[] notifiableSwitchEventTypes)
        {
            m_notifiableSwitchEventTypes = notifiableSwitchEventTypes;
        }


        public abstract void AddInputNotifierFunction(SwitchValueSenderAssignerFunction notifierFunction);
        protected abstract void SendSwitchNotificationViaFunctions(int sourceRegular, SwitchValueEventArgs switchArgs);


        internal void NotifyOfNewInput(int portRegular, ValueEventArgs e)
        {
            // Any other arg type is traced as an error and not relayed.
            SwitchValueEventArgs switchArgs = e as SwitchValueEventArgs;
            if (switchArgs != null)
            {
                // We should notify of this switch input
                if (m_notifiableSwitchEventTypes == null || m_notifiableSwitchEventTypes.Contains(switchArgs.SwitchValue))
                {
                    SendSwitchNotificationViaFunctions(portRegular, switchArgs);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "NotifyOfNewInput cannot use a non-SwitchValueEventArgs type.");
            }
        }

        /// <summary>
        /// A null array means every switch event type is relayed.
        /// </summary>
        private readonly SwitchEventType[] m_notifiableSwitchEventTypes;

        /// <summary>
        /// The dictionary is keyed by port regular, and subclasses read it when deciding which
        /// functions to send through.
        /// </summary>
        protected Dictionary<int, SwitchValueSenderAssignerFunction> NotifierFunctionDictionary { get; } = new Dictionary<int, SwitchValueSenderAssignerFunction>();
    }
}
