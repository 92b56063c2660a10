namespace PRIRORA.DawControl
{
    /// <summary>
    /// A state from a fixed set, such as the automation mode of a strip.
    /// </summary>
    public class EnumDawControlValue<TEnum> : DawControlValue
    {
        public EnumDawControlValue(TEnum value)
        {
            Value = value;
        }

        public TEnum Value { get; }
    }
}
