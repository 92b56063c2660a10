/*
 * Fans a switch event out to registered notifier functions, one per port that shares a DAW with
 * the port where the event started. Functions are registered by their regular in the base class
 * dictionary, and a duplicate regular is asserted against. When a notification is sent, the
 * manager looks up every port on the same DAW, finds each port's function by its regular and
 * pushes the switch args to that function's displays. Ports with no registered function, or an
 * empty port list, produce error traces instead.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public class DawPortSwitchInputNotifierManager : SwitchInputNotifierManager
    {
        public DawPortSwitchInputNotifierManager(SwitchEventType[] notifiableSwitchEventTypes) 
            : base(notifiableSwitchEventTypes)
        {

        }

        /// <summary>
        /// The set of ports comes entirely from the DAW control manager. Whether the source port
        /// itself is in the list depends on that manager's answer.
        /// </summary>
        private IReadOnlyList<int> GetRegularsToNotify(int sourceRegular)
        {
            return DawControlManager.TheDawControlManager.GetAllPortsOnSameDawAsPort(sourceRegular);
        }

        public override void AddInputNotifierFunction(SwitchValueSenderAssignerFunction notifierFunction)
        {
            // Don't accept duplicate function regulars
            PriroraAssert.Assert(!NotifierFunctionDictionary.ContainsKey(notifierFunction.Regular), "Duplicate function regular registering not allowed");
            NotifierFunctionDictionary[notifierFunction.Regular] = notifierFunction;
        }

        protected override void SendSwitchNotificationViaFunctions(int sourceRegular, SwitchValueEventArgs switchArgs)
        {
            IReadOnlyList<int> regularsToNotify = GetRegularsToNotify(sourceRegular);
            if (regularsToNotify.Count > 0)
            {
                foreach (int regular in regularsToNotify)
                {
                    // A port with no registered function is traced and skipped, and the loop goes
                    // on to notify the remaining ports.
                    if (NotifierFunctionDictionary.TryGetValue(regular, out SwitchValueSenderAssignerFunction notifierFunction))
                    {
                        notifierFunction.SendToDisplays(switchArgs);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Bad regular for sending notification!");
                    }
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Empty regular list for sending notification!");
            }
        }
    }
}
