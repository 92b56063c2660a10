/*
 * A switch LED function that belongs to an intercancel set. When it receives a release, every
 * other member of the set whose LED is currently lit gets a release injected through its own
 * Input. Pressed state is taken from the last value sent to the displays, not from switch input.
 * The function adds itself to the set in its constructor.
 */
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public class IntercancellingSwitchLedDawAssignerFunction : SwitchLedDawAssignerFunction
    {
        /// <summary>
        /// Holds the last display value if it was an LED value, otherwise null; IsPressed treats
        /// both null and LedStatus.Off as not pressed.
        /// </summary>
        private LedValueEventArgs m_lastDisplayedLedValue;
        private readonly MomentarySwitchLedDawAssignerFunctionIntercancelSet m_intercancelSet;

        /// <summary>
        /// sendsToDaw is always passed to the base as true; only receiving from the DAW can be
        /// configured.
        /// </summary>
        public IntercancellingSwitchLedDawAssignerFunction
        (
            FunctionId functionId,
            string[] legends,
            DawControlMessage dawControlMessage,
            MomentarySwitchLedDawAssignerFunctionIntercancelSet intercancelSet,
            bool receivesFromDaw = true,
            bool lightWhilstPressed = false,
            OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
            IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null
        )
        : base
        (
            functionId,
            legends,
            dawControlMessage,
            true,
            receivesFromDaw,
            lightWhilstPressed,
            outgoingMessagePortBehaviour,
            incomingMessagePortBehaviour
        )
        {
            m_intercancelSet = intercancelSet;
            intercancelSet.AddSwitchFunction(this);
        }

        public bool IsPressed()
        {
            return m_lastDisplayedLedValue != null && m_lastDisplayedLedValue.LedStatus != LedStatus.Off;
        }

        public void InjectRelease()
        {
            // The release goes through this function's own Input, so it is handled like a real
            // one, including its own call to the set and the base handling.
            Input(SwitchValueEventArgs.Release);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchEventArgs && switchEventArgs.SwitchValue == SwitchEventType.Release)
            {
                m_intercancelSet.ActOnFunctionPress(this);
            }

            base.Input(e);
        }

        public override void SendToDisplays(ValueEventArgs e)
        {
            // A non-LED value sets the field to null, which IsPressed then reads as not pressed.
            m_lastDisplayedLedValue = e as LedValueEventArgs;
            base.SendToDisplays(e);
        }
    }
}
