/*
 * A switch LED function that reports each input to a shared notifier manager, under its own
 * Regular, before handling it normally. The manager decides whether anything is forwarded: it
 * passes on only switch events of its configured types and logs any non-switch input as an error.
 * Either way the base handling still runs afterwards.
 */
using System.Collections.Generic;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public class InputNotifierSwitchLedDawAssignerFunction : SwitchLedDawAssignerFunction
    {
        /// <summary>Used to inform other functions when this function receives an input. </summary>
        private readonly SwitchInputNotifierManager m_switchInputNotifierManager;

        public InputNotifierSwitchLedDawAssignerFunction
        (
            FunctionId functionId,
            IReadOnlyList<string> legends,
            DawControlMessage dawControlMessage,
            SwitchInputNotifierManager switchInputNotifierManager,
            bool sendsToDaw = true,
            bool receivesFromDaw = true,
            bool? lightWhilstPressed = null,
            OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
            IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null
        )
        : base
        (
            functionId,
            legends,
            dawControlMessage,
            sendsToDaw,
            receivesFromDaw,
            lightWhilstPressed,
            outgoingMessagePortBehaviour,
            incomingMessagePortBehaviour
        )
        {
            m_switchInputNotifierManager = switchInputNotifierManager;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Notification runs before base.Input, so other functions see the event before this
            // function handles it itself.
            m_switchInputNotifierManager.NotifyOfNewInput(Regular, e);
            base.Input(e);
        }
    }
}
