using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib.GenericStorageLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A bool function that can be overridden (output only) or forced (stored value too); while
    /// either is active its input is reported invalid.
    /// </summary>
    public abstract class OverridableBoolGenericFunction : BoolGenericFunction, IAppliesValidity
    {
        private bool? m_overrideState;
        private bool? m_forcedState;
        private InputValidity m_lastRequestedExternalInputValidity;

        protected OverridableBoolGenericFunction(BoolValueEventArgs initValue, bool excludeFromLinking = false)
            : base(initValue, excludeFromLinking)
        {
            m_lastRequestedExternalInputValidity = GenericAssignerFunction.DefaultInputValidity;
        }

        /// <summary>
        /// Override changes only what is output; the stored value is kept and shows again once the
        /// override is lifted.
        /// </summary>
        public override ValueEventArgs LimitOutputValue(ValueEventArgs requestedVal)
        {
            if (m_overrideState is bool overrideState)
            {
                return BoolValueEventArgs.GetBoolValueEventArgs(overrideState);
            }
            return base.LimitOutputValue(requestedVal);
        }

        protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
        {
            // If 'forced' then our value will be the forced value regardless of the function values. The restricted requested value will equal the forced
            // state instead of the request we send.
            if (m_forcedState is bool forcedState)
            {
                return BoolValueEventArgs.GetBoolValueEventArgs(forcedState);
            }

            return base.RestrictValue(requestedVal);
        }

        /// <summary>
        /// Null lifts the override; setting the same value again does nothing.
        /// </summary>
        public void SetOverrideState(bool? overrideState)
        {
            if (m_overrideState != overrideState)
            {
                m_overrideState = overrideState;
                RefreshOutputs();
                RefreshInputValidity();
            }
        }

        /// <summary>
        /// Lifting a force does not restore the earlier value, since forcing already replaced the
        /// stored value.
        /// </summary>
        public void SetForcedState(bool? forcedState)
        {
            if (forcedState != m_forcedState)
            {
                m_forcedState = forcedState;

                // If being forced, apply the forced state right away
                if (m_forcedState is bool forced)
                {
                    // Re-runs the current value through RestrictValue so the forced state is
                    // stored immediately.
                    ReapplyCurrentValue(FunctionNewValueOrigin.Unknown);
                }

                RefreshInputValidity();
            }
        }

        private void RefreshInputValidity()
        {
            GenericAssignerFunction.SetInputValidity(CalculateRequiredInputValidity(), true);
        }

        void IAppliesValidity.ApplyExternalValidity(bool valid)
        {
            ((IAppliesValidity)this).ApplyExternalValidity(valid ? InputValidity.Valid : InputValidity.Invalid, valid ? OutputValidity.Valid : OutputValidity.Invalid);
        }

        /// <summary>
        /// Null input validity leaves input validity unchanged and only output validity is applied.
        /// </summary>
        void IAppliesValidity.ApplyExternalValidity(InputValidity? inputValidity, OutputValidity? outputValidity)
        {
            // We keep track of the externally requested input validity because if 'restricted' by forcing or overriding then we will always require 
            // 'None' for the input validity. When we lift the restriction we then need to apply the previously requested value. This requires storing the
            // last requested value, seperate to the value we know it was reset to when overridden or forced.
            if (inputValidity.HasValue)
            {
                m_lastRequestedExternalInputValidity = inputValidity.Value;
            }
            GenericAssignerFunction.SetValidity(inputValidity.HasValue ? CalculateRequiredInputValidity() : default(InputValidity?), outputValidity);
        }

        /// <summary>
        /// Returns Invalid while overridden or forced, otherwise the last externally requested
        /// validity, e.g. Valid requested during a force is applied when the force ends.
        /// </summary>
        private InputValidity CalculateRequiredInputValidity()
        {
            if (m_overrideState is bool overrideState1 || m_forcedState is bool forcedState)
            {
                return InputValidity.Invalid;
            }

            return m_lastRequestedExternalInputValidity;
        }
    }

    /// <summary>
    /// Overrides the function's output to a fixed state while any source applies the restriction.
    /// </summary>
    public class BoolGenericFunctionOverrider : FunctionOverrider
    {
        private readonly OverridableBoolGenericFunction m_boolGenericFunction;
        private readonly bool m_overrideState;

        public BoolGenericFunctionOverrider(OverridableBoolGenericFunction functionToOverride, bool overrideState, string diagLabel) 
            : base(diagLabel)
        {
            m_boolGenericFunction = functionToOverride;
            m_overrideState = overrideState;
        }

        protected override void ActivateRestriction()
        {
            m_boolGenericFunction.SetOverrideState(m_overrideState);
        }

        protected override void DeactivateRestriction()
        {
            m_boolGenericFunction.SetOverrideState(null);
        }
    }

    /// <summary>
    /// Forces the function's stored value to a fixed state while any source applies the
    /// restriction.
    /// </summary>
    public class BoolGenericFunctionForcer : FunctionOverrider
    {
        private readonly OverridableBoolGenericFunction m_boolGenericFunction;
        private readonly bool m_forcedState;

        public BoolGenericFunctionForcer(OverridableBoolGenericFunction functionToOverride, bool forcedState, string diagLabel) 
            : base(diagLabel)
        {
            m_boolGenericFunction = functionToOverride;
            m_forcedState = forcedState;
        }

        protected override void ActivateRestriction()
        {
            m_boolGenericFunction.SetForcedState(m_forcedState);
        }

        protected override void DeactivateRestriction()
        {
            m_boolGenericFunction.SetForcedState(null);
        }
    }
}
