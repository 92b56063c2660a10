namespace PRIRORA.DawControl
{
    /// <summary>
    /// Knob deltas, LED ring positions and meter levels.
    /// </summary>
    public class IntDawControlValue : DawControlValue
    {
        public IntDawControlValue(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
