using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

using PRIRORA.DeviceManagement.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;
using SegmentedDigit = PRIRORA.DeviceManagement.IO.SegmentedDisplay.SegmentedDigit;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// Implements basic functionality of a segmented display such as translating a value into the components required to illuminate the appropriate segments for displaying that value.
    /// </summary>
    public class SegmentedDisplay : IDisplayer
    {
        ////////////////////////////////////////////////////////////////////////////
        // Constants
        ////////////////////////////////////////////////////////////////////////////

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SegmentedDisplay", SourceLevels.Information);

        /// <summary>
        /// Shared by every instance and prepended as needed, so it must stay immutable: a blank
        /// character with no decimal point.
        /// </summary>
        private static SegmentedDigitData s_blankSegmentedDisplay = new SegmentedDigitData(' ', false);

        ////////////////////////////////////////////////////////////////////////////
        // Ctor
        ////////////////////////////////////////////////////////////////////////////

        public SegmentedDisplay(SegmentedDigit[] segmentedDigits, bool padIntsWithLeadingZeros = true)
        {
            // Only a debug-style assert here; the Length read below still needs a non-null array.
            PriroraAssert.Assert(segmentedDigits != null, "SegmentedDisplay provided null parameter for segmentedDigits");

            m_segmentedDigits = segmentedDigits;
            m_numSegmentedDigits = segmentedDigits.Length;
            m_padIntsWithLeadingZeros = padIntsWithLeadingZeros;

            foreach (var segmentedDigit in segmentedDigits)
            {
                // The test-mode law is built over this total, so it has to count every segment of
                // every digit.
                m_numTotalSegments += segmentedDigit.GetNumberOfSegments();
            }

            // define our invalid string, e.g. '--' to represent float and int values out of range
            m_invalidString = new string('-', m_numSegmentedDigits);

            // define our range limits for displaying valid floating or integer values

            // we subtract one because the largest value is one less than the smallest value with one more digit e.g. for value of 2 digits, highest value is 100-1
            m_negativeLimit = -((int)Math.Pow(10, (m_numSegmentedDigits - 1)) - 1);  
            // With 2 digits the limits are -9 and 99. The minus sign takes one digit, so negative
            // values get one digit fewer.
            m_positiveLimit = (int)Math.Pow(10, m_numSegmentedDigits) - 1;
        }

        ////////////////////////////////////////////////////////////////////////////
        // Public methods
        ////////////////////////////////////////////////////////////////////////////

        public void SetTestMode(bool enable)
        {
            // Enabling or disabling both blank every digit first. Whatever was shown under the
            // other mode does not stay lit.
            s_trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                $"Testmode set to {enable}");

            // While this is set, RequestDisplayValue only draws a bar of lit segments, never text
            // or numbers.
            m_testModeEnabled = enable;

            foreach (var segmentedDigit in m_segmentedDigits)
            {
                segmentedDigit.TurnDisplayOff();
            }
        }

        /// <summary>
        /// Called before values arrive. It rebuilds the test-mode law and decides whether later
        /// values are shown at all.
        /// </summary>
        public void RequestPrepare(PrepareEventArgs e)
        {
            // try and build a law now - we don't know that our control is for a function view (e.g. source trim) or meter view yet
            // if we don't have full prepare data we won't be able to build an appropriate law
            m_testModeLaw = LawBuilder.MakeMeALaw(e, m_numTotalSegments, 0, 0.25, false);

            // display is invalid when Output is totally disabled (e.g. muted)
            m_isOutputValid = e.OutputValid != OutputValidity.Invalid_Output_Disabled;

            // if invalid, turn all off.
            if (!m_isOutputValid)
            {
                foreach (var segmentedDigit in m_segmentedDigits)
                {
                    segmentedDigit.TurnDisplayOff();
                }

                // The display stays dark until a later prepare marks the output valid again,
                // because RequestDisplayValue returns early until then.
                return;
            }
        }

        // Interpret the arg into what to display
        public void RequestDisplayValue(ValueEventArgs e, bool? controlTouched = null, uint? msSinceControlInput = null)
        {
            // Values that arrive while output is disabled are dropped, leaving the display off as
            // RequestPrepare left it.
            if (!m_isOutputValid)
            {
                return;
            }

            if (m_testModeEnabled)
            {
                // we only support display of real values (e.g. dB) in test mode
                if (!(e is RealValueEventArgs testModeRealArgs))
                {
                    s_trace.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        $"Testmode expecting real Args. Received {e}");
                    return;
                }

                // The law maps the real value onto 0..m_numTotalSegments. Convert.ToInt32 rounds
                // to even, so 2.5 becomes 2.
                int numLedsToLightUp = Convert.ToInt32(m_testModeLaw.FunctionToControl(testModeRealArgs.RealValue));

                s_trace.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    $"Converted {testModeRealArgs.RealValue} to light up {numLedsToLightUp} segments");

                int numLedsLit = 0;
                // Fills digits left to right, each getting whatever count is left over after the
                // digits before it. For example, 10 segments over 7-segment digits gives 10 to the
                // first and 3 to the second.
                for (int i = 0; i < m_numSegmentedDigits; ++i)
                {
                    int numLedsToLightUpInThisDigit = numLedsToLightUp - numLedsLit;
                    var segmentedDigit = m_segmentedDigits[i];
                    segmentedDigit.IlluminateNMonoleds(numLedsToLightUpInThisDigit);
                    // Counts the digit's full segment total as lit, whatever number was actually
                    // requested for it.
                    numLedsLit += segmentedDigit.GetNumberOfSegments(); 
                }

                return;
            }

            // to keep display code cleaner, we'll convert all the different types of display-able values that
            // we want to display into a string and then process that string instead
            string display;

            switch (e)
            {
                case TextValueEventArgs textArgs:
                    // Text is cut to the digit count. Any '.' in it still uses a slot here but
                    // later merges into the digit before it.
                    display = textArgs.TxtValue.Truncate(m_numSegmentedDigits);
                    break;

                case IntValueEventArgs intArgs:
                    display = GetDisplayStringFromInt(intArgs.IntValue);
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Converted int '{0}' to '{1}'", intArgs.IntValue, display);
                    break;

                case NullableIntValueEventArgs nullableIntArgs:
                    display = GetDisplayStringFromNullableInt(nullableIntArgs.NullableIntValue);
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Converted nullable int '{0}' to '{1}'", nullableIntArgs.NullableIntValue, display);
                    break;

                // This case must stay ahead of RealValueEventArgs, because a switch takes the
                // first matching pattern and the more specific type has to win.
                case DisplayRealValueEventArgs displayRealValueArgs:
                    display = GetDisplayStringFromDouble(displayRealValueArgs.EffectiveValue);
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Converted display real value '{0}' to '{1}'", displayRealValueArgs.EffectiveValue, display);
                    break;

                case RealValueEventArgs realValueArgs:
                    display = GetDisplayStringFromDouble(realValueArgs.RealValue);
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Converted real value '{0}' to '{1}'", realValueArgs.RealValue, display);
                    break;
                
                default:
                    s_trace.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        $"Display received unsupported args{e}");
                    return;
            }

            // Shorter strings are left-padded with blanks, so text and numbers come out
            // right-aligned.
            SegmentedDigitData[] digitData = ConvertStringToSegmentedDigitData(display);
            UpdateDisplays(digitData);
        }

        ////////////////////////////////////////////////////////////////////////////
        // Private methods
        ////////////////////////////////////////////////////////////////////////////        

        private void UpdateDisplays(SegmentedDigitData[] segmentedDigitData)
        {
            // Each digit is written exactly once, so the array must have one entry per digit in
            // left-to-right order.
            PriroraAssert.Assert(
                segmentedDigitData.Length == m_numSegmentedDigits,
                "SegmentedDisplay UpdateDisplays input array length didn't match number of segmented digits");

            for (int i = 0; i < m_numSegmentedDigits; i++)
            {
                m_segmentedDigits[i].DisplayValue(segmentedDigitData[i].Character, segmentedDigitData[i].HasDecimalPoint);
            }
        }

        private bool IsOutsideRange(double value)
        {
            // Compared as doubles, so for 2 digits, 99.4 passes the check while 99.6 shows dashes.
            return value < m_negativeLimit || value > m_positiveLimit;
        }

        // returns a string representation of the int value.
        private string GetDisplayStringFromInt(int value)
        {
            if (IsOutsideRange(value))
            {
                // Display a custom string when we are outside our capabilities
                return m_invalidString;
            }

            // If we are not padding our ints with Leading Zeros, call a plain "D" (not "D3" etc
            string formatString = m_padIntsWithLeadingZeros ? "D" + (value < 0 ? m_numSegmentedDigits - 1 : m_numSegmentedDigits).ToString() : "D";

            // With 3 digits and padding on, 7 is shown as "007". Without padding it is "7",
            // right-aligned by blank fill.
            return value.ToString(formatString, CultureInfo.InvariantCulture);
        }

        // If we're given a null it means something is amiss - we return our generic invalid string in this case
        private string GetDisplayStringFromNullableInt(int? value)
        {
            // if we contain a value, display that value as normal
            if (value.HasValue)
            {
                // Range checking and padding are the same as for plain ints.
                return GetDisplayStringFromInt(value.Value);
            }

            // Otherwise, return a generic error string.
            return m_invalidString;
        }

        /// <summary>
        /// Spends every digit not used by the integral part on decimals. For example, 3.14159 on 3
        /// digits gives "3" (F0), then F2, "3.14".
        /// </summary>
        private string GetDisplayStringFromDouble(double value)
        {
            if (IsOutsideRange(value))
            {
                // Display a custom string when we are outside our capabilities
                return m_invalidString;
            }

            // Working out how many digits to the right of the decimal point we see,
            // we convert the integral part of the value to a string, get the length of
            // that string, and push the decimal specifier out that many digits.
            string integral = value.ToString("F0", System.Globalization.CultureInfo.InvariantCulture);
            // The '.' does not take a digit because it merges into the previous one. So "-2.0"
            // fits three digits: '-', "2.", '0'.
            int decimalSpecifier = m_numSegmentedDigits - integral.Length;          // We don't need the 1 here - it's already curried into ToString("F")

            // Invariant culture keeps '.' as the separator. The '.' is the only character the
            // parser below treats as a decimal point.
            return value.ToString($"F{decimalSpecifier}", CultureInfo.InvariantCulture);
        }

        private SegmentedDigitData[] ConvertStringToSegmentedDigitData(string displayString)
        {
            // Dots are excluded from the count because each one joins a neighbouring digit rather
            // than taking its own.
            PriroraAssert.Assert(displayString.Count(x => x != '.') <= m_numSegmentedDigits, $"Invalid display string -  Contains more digits than available segmented digits: '{displayString}'");
            var digitData = new List<SegmentedDigitData>(m_numSegmentedDigits);

            for (int i = 0; i < displayString.Length; i++)
            {
                var c = displayString[i];

                SegmentedDigitData newSegdData;
                if (c == '.')
                {
                    // A leading or doubled '.' has no digit to attach to, so it shows as a blank
                    // digit with only the point lit.
                    newSegdData = new SegmentedDigitData(' ', hasDecimalPoint: true);
                }
                else
                {
                    var hasDecimalPoint = false;
                    var indexOfNextChar = i + 1;

                    // We want to allow a display string with a '.' in it. For example, a display
                    // string of "-2.0" should have the decimal point on the *leftmost* digit - so
                    // here we peek over the next character in the string to see if it's a '.', and
                    // we advance the 'for' loop's 'i'  (because our "normal" handling of this char
                    // case will perform an additional 'digitData.Add' we then skip it by skipping
                    // a (2nd or more) iteration of the 'for' loop.

                    if (indexOfNextChar < displayString.Length && displayString[indexOfNextChar] == '.')
                    {
                        hasDecimalPoint = true;
                        ++i;
                    }

                    newSegdData = new SegmentedDigitData(c, hasDecimalPoint);
                }

                digitData.Add(newSegdData);

                // Stops once every digit is filled; any characters after that are never shown.
                if (digitData.Count == m_numSegmentedDigits)
                {
                    break;
                }
            }

            // If we have too few digits, we need to prepend blank segment displays
            var numMissing = m_numSegmentedDigits - digitData.Count;

            for (int j = 0; j < numMissing; ++j)
            {
                // Inserting at index 0 pads on the left, so values stay right-aligned.
                digitData.Insert(0, s_blankSegmentedDisplay);
            }

            return digitData.ToArray();
        }

        ////////////////////////////////////////////////////////////////////////////
        // Privates
        ////////////////////////////////////////////////////////////////////////////

        // Given a string like "-1.3", we convert it into an array of these
        // which represent the characters to display on our device: 
        // [ '-', "1.", '3' ]
        private class SegmentedDigitData
        {
            public char Character { get; }
            public bool HasDecimalPoint { get; }

            public SegmentedDigitData(char character = ' ', bool hasDecimalPoint = false)
            {
                Character = character;
                HasDecimalPoint = hasDecimalPoint;
            }

            public override string ToString()
            {
                return $"SegmentedDigitData character: {Character}, has decimal point: {HasDecimalPoint}";
            }
        }

        private readonly SegmentedDigit[] m_segmentedDigits;
        private readonly int m_numSegmentedDigits;
        private bool m_testModeEnabled;
        private ILaw m_testModeLaw;
        private readonly int m_numTotalSegments;
        private bool m_isOutputValid;

        private readonly string m_invalidString;
        private readonly int m_negativeLimit;
        private readonly int m_positiveLimit;
        private readonly bool m_padIntsWithLeadingZeros;
    }
}
