/*
 * A notifier manager that sends every switch event that passes its filter to one display function,
 * whatever port the event came from.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public class SingleFunctionSwitchInputNotifierManager : SwitchInputNotifierManager
    {
        private SwitchValueSenderAssignerFunction m_notifierFunction;

        public SingleFunctionSwitchInputNotifierManager(SwitchEventType[] notifiableSwitchEventTypes)
            : base(notifiableSwitchEventTypes)
        {
        }

        public override void AddInputNotifierFunction(SwitchValueSenderAssignerFunction notifierFunction)
        {
            // Only one function may be registered; a second registration fails the assertion.
            PriroraAssert.Assert(m_notifierFunction == null);
            m_notifierFunction = notifierFunction;
        }

        protected override void SendSwitchNotificationViaFunctions(int sourceRegular, SwitchValueEventArgs switchArgs)
        {
            // A function must be registered before any notification arrives, because it is used
            // here without a check.
            m_notifierFunction.SendToDisplays(switchArgs);
        }
    }
}
