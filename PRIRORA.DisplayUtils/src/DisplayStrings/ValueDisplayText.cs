namespace PRIRORA.DisplayUtils.DisplayStrings
{
    /// <summary>
    /// A value as text to show, with its units apart (empty where it has none).
    /// </summary>
    public class ValueDisplayText
    {
        public ValueDisplayText(string value, string units)
        {
            Value = value;
            Units = units;
        }

        public string Value { get; }

        public string Units { get; }

        public override string ToString() => Value + Units;
    }
}
