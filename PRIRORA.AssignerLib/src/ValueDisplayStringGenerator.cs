/*
 * Turns a value and its prepare data into a ValueDisplayText of value text plus units. Real values
 * other than custom-string ones are formatted into the width left after their units, with decimals
 * dropped before the text is cut. Every other kind of value becomes text by its type and is cut to
 * fit. The control is held only for ToString and is released on Dispose.
 */
using System;
using System.Globalization;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Makes the text a control shows for a value, fitted to the characters it has: numbers lose
    /// decimals before they are cut, and units (% for percentages, dB for differential levels) are
    /// kept apart so a display can show them on their own.
    /// </summary>
    public class ValueDisplayStringGenerator : IDisposable
    {
        private readonly bool m_showUnits;
        private AssignableControl m_control;

        public ValueDisplayStringGenerator(AssignableControl control, bool showUnits = true)
        {
            m_control = control;
            m_showUnits = showUnits;
        }

        /// <param name="maxValueChars">The most characters for the value without its units; null for all of maxChars.</param>
        /// <param name="recentlyMoved">A value being moved is shown with one decimal more.</param>
        public ValueDisplayText BuildValueDisplayString(ValueEventArgs value, PrepareEventArgs prepare, int maxChars, int? maxValueChars = null, bool recentlyMoved = false)
        {
            if (value is RealValueEventArgs real && !(value is CustomStringRealValueEventArgs))
            {
                // With showUnits off, or with no prepare data, the units are empty and the whole
                // width goes to the number.
                var units = m_showUnits ? UnitsFor(prepare?.DisplayUnits ?? DisplayUnits.None) : string.Empty;
                var number = value is DisplayRealValueEventArgs display ? display.EffectiveValue : real.RealValue;
                // The width is the smaller of the value limit and what the units leave. For
                // example, maxChars 6 with "dB" leaves 4, so -12.34 is tried as "-12.3" (5
                // characters) and then as "-12", which fits.
                return new ValueDisplayText(FormatNumber(number, Math.Min(maxValueChars ?? maxChars, maxChars - units.Length), recentlyMoved ? 2 : 1), units);
            }

            return new ValueDisplayText(Fit(TextFor(value), maxValueChars ?? maxChars), string.Empty);
        }

        public void Dispose()
        {
            m_control = null;
        }

        public override string ToString() => $"{GetType().Name} for {m_control}";

        private static string UnitsFor(DisplayUnits units)
        {
            switch (units)
            {
                case DisplayUnits.Percentage:
                    return "%";
                case DisplayUnits.Differential:
                    return "dB";
                default:
                    return string.Empty;
            }
        }

        private static string FormatNumber(double number, int maxChars, int decimals)
        {
            if (double.IsNegativeInfinity(number))
            {
                return Fit("-inf", maxChars);
            }

            string text;
            // The loop stops once the text fits or after the F0 form has been tried. Text still
            // too long is then cut by Fit, so 123456 with 4 characters goes through "123456.0" and
            // "123456" and is cut to 4.
            do
            {
                // Invariant culture keeps '.' as the decimal separator whatever the machine's
                // culture.
                text = number.ToString("F" + decimals, CultureInfo.InvariantCulture);
            }
            while (text.Length > maxChars && decimals-- > 0);

            return Fit(text, maxChars);
        }

        private static string TextFor(ValueEventArgs value)
        {
            switch (value)
            {
                case CustomStringRealValueEventArgs custom:
                    return custom.CustomString;
                case CustomStringLedValueEventArgs led:
                    return led.DisplayString;
                case TextValueEventArgs text:
                    return text.TxtValue;
                case IntValueEventArgs integer:
                    return integer.ToDisplayString();
                case NullableIntValueEventArgs nullable:
                    return nullable.NullableIntValue?.ToString(CultureInfo.InvariantCulture) ?? "-";
                case BoolValueEventArgs boolean:
                    return boolean.BoolValue ? "On" : "Off";
                case LedValueEventArgs led:
                    return led.LedStatus == LedStatus.Off ? "Off" : "On";
                case null:
                    return string.Empty;
            }

            // Any other value type is read through a public EnumValue property by reflection. A
            // missing property or a non-enum value gives empty text.
            var enumValue = value.GetType().GetProperty("EnumValue")?.GetValue(value) as Enum;
            return enumValue?.ToDescription() ?? string.Empty;
        }

        /// <summary>
        /// A negative width, as when the units are longer than maxChars, is clamped to zero before
        /// Truncate.
        /// </summary>
        private static string Fit(string text, int maxChars) => (text ?? string.Empty).Truncate(Math.Max(0, maxChars));
    }
}
