namespace PRIRORA.DawControl
{
    /// <summary>
    /// Fader gains in dB.
    /// </summary>
    public class DoubleDawControlValue : DawControlValue
    {
        public DoubleDawControlValue(double value)
        {
            Value = value;
        }

        public double Value { get; }
    }
}
