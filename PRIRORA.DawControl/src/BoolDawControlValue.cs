namespace PRIRORA.DawControl
{
    /// <summary>
    /// Two-state values such as fader touch and meter overload.
    /// </summary>
    public class BoolDawControlValue : DawControlValue
    {
        public static readonly BoolDawControlValue True = new BoolDawControlValue(true);
        public static readonly BoolDawControlValue False = new BoolDawControlValue(false);

        public BoolDawControlValue(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }
}
