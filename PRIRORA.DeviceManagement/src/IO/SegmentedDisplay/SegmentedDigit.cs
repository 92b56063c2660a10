using System.Collections.Generic;
using System.Linq;

using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.IO.SegmentedDisplay
{
    /// <summary>
    /// Represents a single segmented digit that is constructed of at minimum 7 segments and
    /// may have a (maximum of) 8th segment representing an LED decimal point signifier.
    /// </summary>
    public class SegmentedDigit
    {
        public enum Segment
        {
            Top,
            LeftTop,
            RightTop,
            Middle,
            LeftBottom,
            RightBottom,
            Bottom,
            DecimalPoint
        }

        /// <summary>
        /// The order of entries matters: IlluminateNMonoleds lights them in enumeration order,
        /// which follows the order of insertion in the constructor.
        /// </summary>
        private readonly Dictionary<Segment, TileLed> m_monoledSegments = new Dictionary<Segment, TileLed>();

        public SegmentedDigit(TileLed top, TileLed rightTop, TileLed rightBottom, TileLed bottom, TileLed leftBottom, TileLed leftTop, TileLed middle, TileLed decimalPoint, double ledBrightnessPercentage = 100.0)
        {
            // The insertion order here is the lighting order for IlluminateNMonoleds: top, right
            // top, right bottom, bottom, left bottom, left top, middle, decimal point.
            m_monoledSegments[Segment.Top] = top;
            m_monoledSegments[Segment.RightTop] = rightTop;
            m_monoledSegments[Segment.RightBottom] = rightBottom;
            m_monoledSegments[Segment.Bottom] = bottom;
            m_monoledSegments[Segment.LeftBottom] = leftBottom;
            m_monoledSegments[Segment.LeftTop] = leftTop;
            m_monoledSegments[Segment.Middle] = middle;
            m_monoledSegments[Segment.DecimalPoint] = decimalPoint;

            // Sets the same brightness on every segment, including the decimal point. Any null
            // segment throws here.
            foreach (var led in m_monoledSegments.Values)
            {
                led.MainBrightnessPercentage = ledBrightnessPercentage;
            }
        }

        /// <summary>
        /// This is always 8, since the constructor fills every key, even when a digit has no
        /// decimal point.
        /// </summary>
        public int GetNumberOfSegments()
        {
            return m_monoledSegments.Count;
        }

        /// <summary>
        /// The set of characters that are supported, including 0-9, L, and S.
        /// </summary>
        private static HashSet<Segment> s_unsupportedCharacter = new HashSet<Segment>() { };
        /// <summary>
        /// Lookups are case sensitive, so only upper-case 'L' and 'S' are matched. 'S' uses the
        /// same segments as '5'.
        /// </summary>
        private static Dictionary<char, HashSet<Segment>> s_supportedCharacters = new Dictionary<char, HashSet<Segment>>()
        {
            { ' ', new HashSet<Segment>() { } },
            { '-', new HashSet<Segment>() {
                Segment.Middle,
            }},
            { '0', new HashSet<Segment>() {     // DAEBDC
                Segment.Top,
                Segment.LeftTop,
                Segment.RightTop,
                Segment.LeftBottom,
                Segment.RightBottom,
                Segment.Bottom
            }},
            { '1', new HashSet<Segment>() {     // ED
                Segment.RightTop,
                Segment.RightBottom
            }},
            { '2', new HashSet<Segment>() {     // DEFBC
                Segment.Top,
                Segment.RightTop,
                Segment.Middle,
                Segment.LeftBottom,
                Segment.Bottom
            }},
            { '3', new HashSet<Segment>() {     // DEFDC
                Segment.Top,
                Segment.RightTop,
                Segment.Middle,
                Segment.RightBottom,
                Segment.Bottom
            }},
            { '4', new HashSet<Segment>() {     // AFED
                Segment.LeftTop,
                Segment.RightTop,
                Segment.Middle,
                Segment.RightBottom
            }},
            { '5', new HashSet<Segment>() {     // DAFDC
                Segment.Top,
                Segment.LeftTop,
                Segment.Middle,
                Segment.RightBottom,
                Segment.Bottom
            }},
            { '6', new HashSet<Segment>() {     // DAFBDC
                Segment.Top,
                Segment.LeftTop,
                Segment.Middle,
                Segment.LeftBottom,
                Segment.RightBottom,
                Segment.Bottom
            }},
            { '7', new HashSet<Segment>() {     // DED
                Segment.Top,
                Segment.RightTop,
                Segment.RightBottom
            }},
            { '8', new HashSet<Segment>() {     // DAEBCFD
                Segment.Top,
                Segment.LeftTop,
                Segment.RightTop,
                Segment.Middle,
                Segment.LeftBottom,
                Segment.RightBottom,
                Segment.Bottom
            }},
            { '9', new HashSet<Segment>() {     // DAEFDC
                Segment.Top,
                Segment.LeftTop,
                Segment.RightTop,
                Segment.Middle,
                Segment.RightBottom,
                Segment.Bottom
            }},
            { 'L', new HashSet<Segment>() {     // ABC
                Segment.LeftTop,
                Segment.LeftBottom,
                Segment.Bottom
            }},
            { 'S', new HashSet<Segment>() {     // DAFDB
                Segment.Top,
                Segment.LeftTop,
                Segment.Middle,
                Segment.RightBottom,
                Segment.Bottom
            }},
        };

        /// <summary>
        /// Called when wanting to display a given character on the segmented display, where only segments
        /// that participate in displaying that character are lit, e.g. a '1' may not require input to the D segment.
        /// Not handled here is display of overflow.
        /// </summary>
        /// <param name="character"></param>
        /// <param name="decimalPoint">True & character is a numerical value: show a decimal point in the final segment.</param>
        internal void DisplayValue(char character, bool decimalPoint)
        {
            // Every segment is rewritten, so no segment from a previous character stays lit.
            HashSet<Segment> lit = GetLitSegmentsForChar(character);

            foreach (var pair in m_monoledSegments)
            {
                var segment = pair.Value;
                // The decimal point depends only on the flag, since no table entry contains it; it
                // is lit even for non-numeric characters.
                if ((pair.Key == Segment.DecimalPoint && decimalPoint) ||
                    lit.Contains(pair.Key))
                {
                    segment.LedStatus = LedStatus.On;
                }
                else
                {
                    segment.LedStatus = LedStatus.Off;
                }
            }
        }

        private HashSet<Segment> GetLitSegmentsForChar(char character)
        {
            if (s_supportedCharacters.TryGetValue(character, out HashSet<Segment> litSegments))
            {
                return litSegments;
            }

            return s_unsupportedCharacter;
        }

        /// <summary>
        /// Called to change how many segments of the segmented display are illuminated, starting from the top down, and in order left to right.
        /// The implementing logic should handle a number smaller than zero and greater than the number of available segments, ensuring all are
        /// either off or on, respectively.
        /// </summary>
        /// <param name="numSegmentsToIlluminate">The number of segments to illuminate, in order, starting from the top of the segmented display by left shoulder.</param>
        internal void IlluminateNMonoleds(int numSegmentsToIlluminate)
        {
            // ElementAt walks the dictionary on every pass, which is fine for eight entries.
            for (int i = 0; i < m_monoledSegments.Count; i++)
            {
                var segment = m_monoledSegments.ElementAt(i);
                // A count of 0 or less turns every segment off; a count of 8 or more turns every
                // segment on.
                var mainLedStatus = (i < numSegmentsToIlluminate) ? LedStatus.On : LedStatus.Off;
                segment.Value.LedStatus = mainLedStatus;
            }
        }

        /// <summary>
        /// Since the main LED function owning the primary segment will be triggering the main meter LED, only off selection
        /// for the segments will need to be called when wanting to turn off the display.
        /// The dp here is taken to represent the use in a level meter display.
        /// </summary>
        internal void TurnDisplayOff()
        {
            foreach (var led in m_monoledSegments.Values)
            {
                led.LedStatus = LedStatus.Off;
            }
        }
    }
}
