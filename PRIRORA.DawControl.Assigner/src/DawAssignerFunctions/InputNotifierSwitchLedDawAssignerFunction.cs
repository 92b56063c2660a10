/*
 * Behaves as a switch LED function but first reports every input to a shared notifier manager, so
 * that functions on related ports can reflect the switch event too.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public class InputNotifierSwitchLedDawAssignerFunction : SwitchLedDawAssignerFunction
    {
        public InputNotifierSwitchLedDawAssignerFunction(FunctionId functionId, string[] legends, DawControlMessage dawControlMessage,
            SwitchInputNotifierManager switchInputNotifierManager, bool sendsToDaw = true, bool receivesFromDaw = true, bool? lightWhilstPressed = null,
            OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null, IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
            : base(functionId, legends, dawControlMessage, sendsToDaw, receivesFromDaw, lightWhilstPressed, outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
            m_switchInputNotifierManager = switchInputNotifierManager;
        }

        private readonly SwitchInputNotifierManager m_switchInputNotifierManager;

        protected override void Input(ValueEventArgs e)
        {
            // The notifier runs before the normal switch handling, so notified displays are
            // updated before this function sends to the DAW. The manager ignores, with an error
            // trace, any input that is not switch args.
            m_switchInputNotifierManager.NotifyOfNewInput(Regular, e);
            base.Input(e);
        }
    }
}
