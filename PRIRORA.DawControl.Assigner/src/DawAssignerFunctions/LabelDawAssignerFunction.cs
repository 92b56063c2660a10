/*
 * Keeps a fixed-width text buffer for a display label and fills it from DAW strings. Each incoming
 * string overwrites a slice of the buffer that starts at an index chosen by the overridable
 * GetStringWriteIndexForMessage. The whole buffer is then sent to the displays, optionally with
 * trailing spaces removed. The buffer starts as spaces and is reset on ResetToDefaultValue.
 */
using System;
using System.Diagnostics;
using System.Text;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public class LabelDawAssignerFunction : DawAssignerFunction
    {
        public LabelDawAssignerFunction(FunctionId functionId, string[] legends, DawControlMessage dawControlMessage, int labelLength, DisplayAs displayAs = DisplayAs.Label, bool stripTrailingSpaces = false)
            : base(functionId, legends, displayAs, dawControlMessage, LabelDawAssignerFunction.s_sendsToDaw, LabelDawAssignerFunction.s_receivesFromDaw)
        {
            m_labelLength = labelLength;
            m_stripTrailingSpaces = stripTrailingSpaces;
            // The buffer must exist before any DAW input arrives, because ProcessDawInput checks
            // its length.
            ResetCurrentText();
        }

        private static readonly string s_defaultText = String.Empty;
        /// <summary>
        /// These are protected so subclasses register extra messages with the same receive-only
        /// direction.
        /// </summary>
        protected static readonly bool s_sendsToDaw = false;
        protected static readonly bool s_receivesFromDaw = true;

        private void ResetCurrentText()
        {
            CurrentText = new string(' ', m_labelLength);
        }

        public override void ResetToDefaultValue()
        {
            ResetCurrentText();
            base.ResetToDefaultValue();
        }

        protected override ValueEventArgs GetDefaultValue()
        {
            // The default display is an empty string, not the space-filled buffer.
            return GetDisplayValue(LabelDawAssignerFunction.s_defaultText);
        }

        protected virtual int GetStringWriteIndexForMessage(DawControlMessage dawControlMessage)
        {
            return 0;
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            StringDawControlValue stringValue = valueToProcess as StringDawControlValue;
            if (stringValue != null)
            {
                string valueString = stringValue.Value;
                int valueLength = valueString.Length;
                string currentText = CurrentText;
                int currentTextLength = currentText.Length;
                int stringWriteIndex = GetStringWriteIndexForMessage(dawControlMessage);
                // If the buffer length has drifted, it is reset to spaces and this update's text
                // is dropped, but the blank label is still sent to the displays.
                if (currentTextLength == m_labelLength)
                {
                    // Piece together the new string
                    StringBuilder stringBuilder = new StringBuilder();
                    if (stringWriteIndex > 0)
                    {
                        // Math.Min caps the copied prefix at the buffer length when the write
                        // index lies past it.
                        stringBuilder.Append(currentText, 0, Math.Min(stringWriteIndex, currentTextLength));
                    }
                    stringBuilder.Append(valueString);
                    // Example: with a buffer of 8 holding "ABCDEFGH", write index 2 and value
                    // "xy", the pieces are "AB", "xy" and "EFGH", giving "ABxyEFGH".
                    if (stringWriteIndex + valueLength < currentTextLength)
                    {
                        stringBuilder.Append(currentText.Substring(stringWriteIndex + valueLength));
                    }
                    // Overflow is truncated to the label length. Example: index 6 and value "xyz"
                    // build "ABCDEFxyz", and this call keeps "ABCDEFxy".
                    CurrentText = stringBuilder.ToString(0, m_labelLength);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "ProcessDawInput found current text length {0} but should be {1} for {2}.", CurrentText.Length, m_labelLength, this);
                    ResetCurrentText();
                }

                // Only the output is trimmed, and the stored buffer keeps its spaces so later
                // slices stay aligned.
                string outputString = m_stripTrailingSpaces ? CurrentText.TrimEnd(' ') : CurrentText;
                SendToDisplays(GetDisplayValue(outputString));
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "LabelDawAssignerFunction.ProcessDawInput received input of unsupported type {0}.", valueToProcess.GetType());
            }
        }

        protected virtual ValueEventArgs GetDisplayValue(string displayString)
        {
            return new TextValueEventArgs(displayString);
        }

        private string CurrentText { get; set; }
        private readonly int m_labelLength;
        private readonly bool m_stripTrailingSpaces;
    }
}
