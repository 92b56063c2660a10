/*
 * Holds a fixed-width text label, fed by string values from the DAW, and shows it on the displays.
 * Each incoming string is spliced into the stored text at an index chosen per message, and the
 * result is cut to the label length. The index is always 0 here, but subclasses can override it.
 * The stored text starts as, and resets to, spaces of that length, while the default display value
 * is the empty string. Trailing spaces can optionally be trimmed before display.
 */
using System.Diagnostics;
using System.Text;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public class LabelDawAssignerFunction : DawAssignerFunction
    {
        private static readonly string s_defaultText = string.Empty;

        /// <summary>
        /// Label functions only receive from the DAW. These flags are protected so that subclasses
        /// can register extra messages with the same directions.
        /// </summary>
        protected static readonly bool s_sendsToDaw = false;
        protected static readonly bool s_receivesFromDaw = true;

        private readonly int m_labelLength;
        private readonly bool m_stripTrailingSpaces;
        /// <summary>
        /// ResetCurrentText and the splice in ProcessDawInput both keep this at exactly
        /// m_labelLength characters.
        /// </summary>
        private string m_currentText;

        private string CurrentText
        {
            get => m_currentText;
            set => m_currentText = value;
        }

        public LabelDawAssignerFunction
        (
            FunctionId functionId,
            string[] legends,
            DawControlMessage dawControlMessage,
            int labelLength,
            DisplayAs displayAs = DisplayAs.Text,
            bool stripTrailingSpaces = false
        )
        : base
        (
            functionId,
            legends,
            displayAs,
            dawControlMessage,
            s_sendsToDaw,
            s_receivesFromDaw
        )
        {
            m_labelLength = labelLength;
            m_stripTrailingSpaces = stripTrailingSpaces;

            ResetCurrentText();
        }

        private void ResetCurrentText()
        {
            CurrentText = new string(' ', m_labelLength);
        }

        public override void ResetToDefaultValue()
        {
            // The stored text is cleared before the base reset runs.
            ResetCurrentText();
            base.ResetToDefaultValue();
        }

        protected override ValueEventArgs GetDefaultValue()
        {
            return GetDisplayValue(s_defaultText);
        }

        /// <summary>
        /// Returns the character offset in the stored text where a given message's string is
        /// written.
        /// </summary>
        protected virtual int GetStringWriteIndexForMessage(DawControlMessage dawControlMessage)
        {
            return 0;
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            if (valueToProcess is StringDawControlValue stringValueToProcess)
            {
                var inputString = stringValueToProcess.Value;
                var inputStringLength = inputString.Length;
                var currentString = CurrentText;
                var currentStringLength = currentString.Length;

                var textWriteIndex = GetStringWriteIndexForMessage(dawControlMessage);

                // If the stored text is not the label length, the input is discarded, the text is
                // reset to spaces and that blank text is displayed.
                if (currentStringLength == m_labelLength)
                {
                    // Example with length 8, write index 4 and input "ab": four stored characters,
                    // then "ab", then the stored characters from index 6 on, giving 8 characters.
                    // With input "abcdef" the sum 10 is not below 8, so no tail is added and
                    // ToString cuts the result to 8: over blank text, four spaces then "abcd". The
                    // builder is never shorter than m_labelLength, so the ToString range always
                    // fits.
                    StringBuilder newStringBuilder = new StringBuilder();
                    if (textWriteIndex > 0)
                    {
                        // Min guards against a write index past the end of the text. In that case
                        // the prefix is the whole stored text, and the input falls beyond the cut
                        // and is lost.
                        newStringBuilder.Append(currentString.Substring(0, System.Math.Min(textWriteIndex, currentStringLength)));
                    }

                    newStringBuilder.Append(inputString);

                    if (textWriteIndex + inputStringLength < currentStringLength)
                    {
                        newStringBuilder.Append(currentString.Substring(textWriteIndex + inputStringLength));
                    }

                    CurrentText = newStringBuilder.ToString(0, m_labelLength);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "ProcessDawInput found current text length {0} but should be {1} for {2}.", currentString.Length, m_labelLength, this);
                    ResetCurrentText();
                }

                // Trimming affects only what is displayed; the stored text keeps its padding for
                // the next splice.
                var trimmedCurrentText = m_stripTrailingSpaces ? CurrentText.TrimEnd(' ') : CurrentText;
                SendToDisplays(GetDisplayValue(trimmedCurrentText));
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "LabelDawAssignerFunction.ProcessDawInput received input of unsupported type {0}.", valueToProcess.GetType());
            }
        }

        /// <summary>
        /// Subclasses can override this to wrap the string in another value type.
        /// </summary>
        protected virtual ValueEventArgs GetDisplayValue(string displayString)
        {
            return new TextValueEventArgs(displayString);
        }
    }
}
