namespace PRIRORA.DawControl
{
    /// <summary>
    /// Display text: scribble strips, labels and timecode.
    /// </summary>
    public class StringDawControlValue : DawControlValue
    {
        public StringDawControlValue(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
