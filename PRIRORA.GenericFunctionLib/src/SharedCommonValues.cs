using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Swaps a loaded value for the shared instance of the same value where there is one, so many
    /// functions loaded with the same value hold one object.
    /// </summary>
    public static class SharedCommonValues
    {
        public static ValueEventArgs ShareCommonValue(ValueEventArgs value)
        {
            if (value == null || value.GetType() != typeof(BoolValueEventArgs) && value.GetType() != typeof(RealValueEventArgs))
            {
                return value;
            }

            return value is BoolValueEventArgs boolValue
                ? BoolValueEventArgs.GetBoolValueEventArgs(boolValue.BoolValue)
                : RealValueEventArgs.GetRealValueEventArgs(((RealValueEventArgs)value).RealValue);
        }
    }
}
