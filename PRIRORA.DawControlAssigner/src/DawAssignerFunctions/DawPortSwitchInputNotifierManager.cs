/*
 * Takes a switch event from one port and sends it to the notifier functions of every port that
 * DawControlManager reports as on the same DAW as that port. Notifier functions are kept in the
 * inherited dictionary, keyed by their own Regular. A function receives nothing unless its Regular
 * matches a port regular that the DAW lookup can return.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public class DawPortSwitchInputNotifierManager : SwitchInputNotifierManager
    {
        public DawPortSwitchInputNotifierManager(SwitchEventType[] notifiableSwitchEventTypes) : base(notifiableSwitchEventTypes)
        {
        }

        private IReadOnlyList<int> GetRegularsToNotify(int sourceRegular)
        {
            var regularsToNotify = DawControlManager.TheDawControlManager.GetAllPortsOnSameDawAsPort(sourceRegular);
            return regularsToNotify;
        }

        /// <summary>
        /// Registration asserts that the regular is not already present, then stores the function
        /// under it.
        /// </summary>
        public override void AddInputNotifierFunction(SwitchValueSenderAssignerFunction notifierFunction)
        {
            PriroraAssert.Assert(!NotifierFunctionDictionary.ContainsKey(notifierFunction.Regular),
                "Duplicate function regular registering not allowed");
            NotifierFunctionDictionary[notifierFunction.Regular] = notifierFunction;
        }

        protected override void SendSwitchNotificationViaFunctions(int sourceRegular, SwitchValueEventArgs switchArgs)
        {
            // Each regular in the list is looked up on its own. A regular with no registered
            // function is logged and skipped, so the rest of the list still gets the event. An
            // empty list logs an error and sends nothing.
            var regularsToNotify = GetRegularsToNotify(sourceRegular);
            if (regularsToNotify.Count > 0)
            {
                foreach (var regularToNotify in regularsToNotify)
                {
                    if (NotifierFunctionDictionary.TryGetValue(regularToNotify, out var function))
                    {
                        function.SendToDisplays(switchArgs);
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
