using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib.GenericStorageLib;

namespace PRIRORA.GenericFunctionLib
{
    // A bool function where the value is always defined at instantiation and the value cannot be changed, typically for status only functions
    public class ReadonlyStateBoolGenericFunction : SwitchBoolGenericFunction
    {
        /// <summary>
        /// Every requested value is replaced by this, so only SetLockedValue changes the state.
        /// </summary>
        private BoolValueEventArgs m_lockedValue;

        public ReadonlyStateBoolGenericFunction(
            string functionName,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            BoolValueEventArgs value,
            OutputValidity outputValidity = OutputValidity.Valid,
            bool supportMasterSlaveGrouping = false)
            : this(new FunctionId(functionName, regularity, regular, index), legends, value, outputValidity, supportMasterSlaveGrouping)
        { }

        public ReadonlyStateBoolGenericFunction(
            FunctionId functionId,
            string[] legends,
            BoolValueEventArgs value,
            OutputValidity outputValidity = OutputValidity.Valid,
            bool supportMasterSlaveGrouping = false)
            : base(functionId, legends, value, GenericFunctionStorageClass.NoStorage,
                supportMasterSlaveGrouping ? GenericFunctionGroupingClass.NoGroupingMasterSlave : GenericFunctionGroupingClass.NoGrouping)
        {
            // We never accept input and we output validity based on the passed in outputValidity value
            m_lockedValue = value;
            // Input is always invalid so the function cannot be operated; output validity comes
            // from the caller.
            GenericAssignerFunction.SetValidity(InputValidity.Invalid, outputValidity);
        }

        protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
        {
            return m_lockedValue;
        }

        /// <summary>
        /// The requested value goes through RestrictValue, which returns the new locked value just
        /// stored.
        /// </summary>
        public void SetLockedValue(BoolValueEventArgs newValue)
        {
            m_lockedValue = newValue;
            // Apply this new value right now
            SetValue(m_lockedValue, false, FunctionNewValueOrigin.Unknown);
        }
    }
}
