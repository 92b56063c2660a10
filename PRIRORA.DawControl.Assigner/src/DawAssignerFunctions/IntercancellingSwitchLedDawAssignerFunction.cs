/*
 * Forms a mutually exclusive group of switch LED functions. Each instance joins its intercancel
 * set on construction. When one of them receives a press, the set injects a release into every
 * other member whose LED is currently lit. The pressed state comes from the last LED value sent to
 * this function's displays, not from the hardware.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public class IntercancellingSwitchLedDawAssignerFunction : SwitchLedDawAssignerFunction
    {
        public IntercancellingSwitchLedDawAssignerFunction(FunctionId functionId, string[] legends, DawControlMessage dawControlMessage, MomentarySwitchLedDawAssignerFunctionIntercancelSet intercancelSet,
            bool receivesFromDaw = true, bool lightWhilstPressed = false,
            OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null, IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
            : base(functionId, legends, dawControlMessage, true, receivesFromDaw, lightWhilstPressed, outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
            m_intercancelSet = intercancelSet;
            intercancelSet.AddSwitchFunction(this);
        }


        public bool IsPressed()
        {
            // The value is null before anything has been displayed, so a new function counts as
            // not pressed.
            return m_lastDisplayedLedValue != null && m_lastDisplayedLedValue.LedStatus != LedStatus.Off;
        }

        // Can inject a fake hardware release if required for cancelling
        public void InjectRelease()
        {
            // A release is not a press, so this call never re-enters the set's cancelling loop.
            Input(SwitchValueEventArgs.Release);
        }

        protected override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchArgs && switchArgs.SwitchValue == SwitchEventType.Press)
            {
                // Other members are released before this press goes on to base handling.
                m_intercancelSet.ActOnFunctionPress(this);
            }

            base.Input(e);
        }

        private LedValueEventArgs m_lastDisplayedLedValue;
        private readonly MomentarySwitchLedDawAssignerFunctionIntercancelSet m_intercancelSet;


        public override void SendToDisplays(ValueEventArgs e)
        {
            // Display args that are not LED args clear the field, so IsPressed then reports false.
            m_lastDisplayedLedValue = e as LedValueEventArgs;
            base.SendToDisplays(e);
        }
    }
}
