using System.Threading;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A value kept in three forms: the ungrouped value (the function's own, which storage keeps),
    /// the display value (the ungrouped value with the masters of its grouping applied) and the
    /// current value (the display value limited for output, which the hardware gets). Its assigner
    /// function takes input and shows it, its storage stores it and its grouping relates it to
    /// other functions.
    /// </summary>
    public abstract class GenericFunction
    {
        /// <summary>
        /// Which way linking to other functions is stopped: InhibitTrigger stops this function
        /// driving its links, InhibitRespond stops its links driving it, InhibitAll both.
        /// </summary>
        public enum LinkingInhibits
        {
            None,
            InhibitTrigger,
            InhibitRespond,
            InhibitAll
        }

        private readonly ValueEventArgs m_initValue;
        private ValueEventArgs m_currentUngroupedValue;
        private ValueEventArgs m_currentDisplayValue;
        private ValueEventArgs m_currentValue;

        protected GenericFunction(ValueEventArgs initValue, bool excludeFromLinking = false)
        {
            m_initValue = initValue;
            m_currentUngroupedValue = initValue;
            m_currentDisplayValue = initValue;
            m_currentValue = initValue;
            LinkingBehaviour = excludeFromLinking ? LinkingInhibits.InhibitAll : LinkingInhibits.None;
        }

        public GenericAssignerFunction GenericAssignerFunction { get; private set; }

        public GenericStorage GenericStorage { get; private set; }

        public GenericGrouping GenericGrouping { get; private set; }

        public ValueEventArgs InitValue => m_initValue;

        public ValueEventArgs CurrentUngroupedValue => m_currentUngroupedValue;

        public ValueEventArgs CurrentDisplayValue => m_currentDisplayValue;

        /// <summary>
        /// The value output: the display value limited by LimitOutputValue.
        /// </summary>
        public ValueEventArgs CurrentValue => m_currentValue;

        /// <summary>
        /// The value last set or input, before output limiting: what SetValue takes to keep it.
        /// </summary>
        public ValueEventArgs CurrentValueForSetValue => m_currentDisplayValue;

        public LinkingInhibits LinkingBehaviour { get; set; }

        /// <summary>
        /// True while a control assigned to this function is touched.
        /// </summary>
        public bool AssignedControlTouched => GenericAssignerFunction?.Touched == true;

        /// <summary>
        /// Derived constructors call this once, with the parts made for this function.
        /// </summary>
        protected void SetFunctions(GenericAssignerFunction genericAssignerFunction, GenericStorage genericStorage, GenericGrouping genericGrouping)
        {
            GenericAssignerFunction = genericAssignerFunction;
            GenericStorage = genericStorage;
            GenericGrouping = genericGrouping;
            m_currentValue = LimitOutputValue(m_currentDisplayValue);
            GenericAssignerFunction.Update(m_currentDisplayValue, m_currentUngroupedValue, m_currentValue);
        }

        /// <summary>
        /// Input from the assigner function (or from a function linked to it). Returns whether it
        /// was taken.
        /// </summary>
        public bool AssignerInput(ValueEventArgs rawInput)
        {
            switch (rawInput)
            {
                case ResetValueEventArgs _:
                    SetValue(InitValue, true);
                    return true;
                case AutomationReplayValueEventArgs _:
                    GetAutomatedEntity()?.EnterReplay();
                    return GetAutomatedEntity() != null;
                case AutomationWriteValueEventArgs _:
                    GetAutomatedEntity()?.EnterWrite();
                    return GetAutomatedEntity() != null;
            }

            var newValue = GenericAssignerFunction.AssignerAction(CurrentDisplayValue, CurrentUngroupedValue, rawInput, out bool ignoreAction);
            if (ignoreAction || newValue == null)
            {
                return false;
            }

            SetValue(newValue, true);
            return true;
        }

        /// <summary>
        /// Sets the display value: it is restricted, its ungrouped value is found through the
        /// grouping, stored and output. Ignored on the automation playback thread unless
        /// dontIgnoreOnRecallThread.
        /// </summary>
        public virtual void SetValue(ValueEventArgs desiredDisplayVal, bool dontIgnoreOnRecallThread = false, FunctionNewValueOrigin valueOrigin = FunctionNewValueOrigin.Unknown)
        {
            if (!dontIgnoreOnRecallThread && SnapshotStorageGenericStorage.PlaybackThreadId == Thread.CurrentThread.ManagedThreadId)
            {
                return;
            }

            var ungroupedValue = GenericGrouping.FindUngroupedVal(RestrictValue(desiredDisplayVal));
            if (ungroupedValue != null)
            {
                ApplyUngroupedValue(ungroupedValue, valueOrigin);
            }
        }

        /// <summary>
        /// Sets the ungrouped value (as storage loads it) and outputs what the grouping makes of
        /// it.
        /// </summary>
        public void SetUngroupedValue(ValueEventArgs ungroupedValue, bool dontIgnoreOnRecallThread = false, FunctionNewValueOrigin valueOrigin = FunctionNewValueOrigin.Unknown)
        {
            if (!dontIgnoreOnRecallThread && SnapshotStorageGenericStorage.PlaybackThreadId == Thread.CurrentThread.ManagedThreadId)
            {
                return;
            }

            ApplyUngroupedValue(ungroupedValue, valueOrigin);
        }

        /// <summary>
        /// Stores an ungrouped value without outputting it; the grouping processes it afterwards.
        /// </summary>
        public void ForceStoreUngroupedValue(ValueEventArgs ungroupedValue)
        {
            m_currentUngroupedValue = ungroupedValue;
            GenericStorage.StoreEvent(ungroupedValue, FunctionNewValueOrigin.Unknown);
        }

        /// <summary>
        /// Sets the current value again, so new restrictions (quantisation, forcing) apply to it.
        /// </summary>
        public void ReapplyCurrentValue(FunctionNewValueOrigin valueOrigin)
        {
            SetValue(CurrentValueForSetValue, true, valueOrigin);
        }

        /// <summary>
        /// Works the display and output values out again from the ungrouped value.
        /// </summary>
        public void RefreshOutputs()
        {
            GenericGrouping.ProcessGrouping(CurrentUngroupedValue);
        }

        public IAutomatedEntity GetAutomatedEntity() => (GenericStorage as SnapshotStorageGenericStorage)?.AutomatedEntity;

        /// <summary>
        /// The grouping's result: the new display value, output to the hardware and the controls.
        /// </summary>
        internal virtual void Modify(ValueEventArgs newDisplayValue)
        {
            m_currentDisplayValue = newDisplayValue;
            m_currentValue = LimitOutputValue(newDisplayValue);
            UpdateHardware();
            GenericAssignerFunction.Update(m_currentDisplayValue, m_currentUngroupedValue, m_currentValue);
        }

        /// <summary>
        /// The value a requested display value is stored as (quantised, forced...); unchanged by
        /// default.
        /// </summary>
        protected virtual ValueEventArgs RestrictValue(ValueEventArgs requestedVal) => requestedVal;

        /// <summary>
        /// The value output for a display value (clamped, overridden...); unchanged by default.
        /// </summary>
        public virtual ValueEventArgs LimitOutputValue(ValueEventArgs requestedVal) => requestedVal;

        /// <summary>
        /// Sends CurrentValue to what the function controls.
        /// </summary>
        protected abstract void UpdateHardware();

        private void ApplyUngroupedValue(ValueEventArgs ungroupedValue, FunctionNewValueOrigin valueOrigin)
        {
            m_currentUngroupedValue = ungroupedValue;
            GenericStorage.StoreEvent(ungroupedValue, valueOrigin);
            GenericGrouping.ProcessGrouping(ungroupedValue);
        }

        public override string ToString() => $"{GetType().Name} [{GenericAssignerFunction?.Id}] Ungrouped:[{CurrentUngroupedValue}] Display:[{CurrentDisplayValue}]";
    }
}
