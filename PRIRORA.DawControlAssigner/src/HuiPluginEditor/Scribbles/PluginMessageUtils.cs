/*
 * Recognizes the fixed DAW messages listed in HuiPluginConstants for the upper and lower scribble
 * strips, either as whole messages or as 10-character slices. Sets built once from the message
 * lists give lookups by exact trimmed text. The session loading and insert-select messages are
 * matched by prefix.
 */
namespace PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using PRIRORA.DawControl;
    using PRIRORA.Severity;

    public static class PluginMessageUtils
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginMessageUtils", SourceLevels.Warning);

        private static readonly HashSet<string> s_upperMessagesSet = new HashSet<string>(HuiPluginConstants.UpperDawMsgsToDisplayMsgs);

        private static readonly HashSet<string> s_lowerMessagesSet = new HashSet<string>(HuiPluginConstants.LowerDawMsgsToDisplayMsgs);

        public static bool TextIsPartOfSpecialMessage(string text, int index, bool isLowerMessage)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, $"TextIsPartOfSpecialMessage called with \"{text}\" at index {index} lower={isLowerMessage}");

            bool found = false;
            // Null or empty text never matches, so no slice is compared.
            if (!string.IsNullOrEmpty(text))
            {
                IReadOnlyList<string> messagesToScanFor = GetMessagesToScanFor(isLowerMessage);
                foreach (string scanMessage in messagesToScanFor)
                {
                    string scanMessageWide = scanMessage;
                    // Messages are padded to 40 characters so the last slices of short messages
                    // can equal space-padded text; longer messages are left as they are.
                    if (scanMessageWide.Length < 40)
                    {
                        scanMessageWide = scanMessageWide.PadRight(40);
                    }

                    const int SymbolLength = 10;
                    // index is 1-based and selects a 10-character slice: index 3 gives startPos
                    // 20, covering characters 20 to 29. Index 0, or a slice past the end of the
                    // message, makes Substring throw ArgumentOutOfRangeException.
                    int startPos = (index - 1) * SymbolLength;
                    string scanText = scanMessageWide.Substring(startPos, SymbolLength);

                    s_trace.TraceEvent(
                        TraceEventType.Verbose,
                        0,
                        $"TextIsPartOfSpecialMessage scanning {scanText} for {text} at pos {index} islower={isLowerMessage}");

                    // The comparison is exact and case-sensitive, padding spaces included; the
                    // first matching message ends the scan.
                    found = Equals(scanText, text);
                    if (found)
                    {
                        s_trace.TraceEvent(
                            TraceEventType.Information,
                            0,
                            "TextIsPartOfSpecialMessage \"" + text + "\" equals \"" + scanText + "\"!");
                        break;
                    }
                }
            }

            return found;
        }

        public static IReadOnlyList<string> GetMessagesToScanFor(bool isLower)
        {
            if (isLower)
            {
                return HuiPluginConstants.LowerDawMsgsToDisplayMsgs;
            }

            return HuiPluginConstants.UpperDawMsgsToDisplayMsgs;
        }

        public static bool IsCompleteUpperScribbleMessage(string message)
        {
            // Only the set lookup trims; the prefix test uses the raw message. The message must
            // not be null, since Trim is called on it.
            return s_upperMessagesSet.Contains(message.Trim()) || message.StartsWith(HuiPluginConstants.SessionLoadingPrefix);
        }

        public static bool IsMessageDisplayedOnUpperScribbleOnly(string message)
        {
            // Returns true for any message, complete or not, whose trimmed text is not among the
            // upper partial messages.
            return !HuiPluginConstants.AllUpperPartialMessagesSet.Contains(message.Trim());
        }

        public static bool IsCompleteLowerScribbleMessage(string message)
        {
            return s_lowerMessagesSet.Contains(message.Trim());
        }

        public static bool IsInsertSelectMessage(string message)
        {
            return !string.IsNullOrEmpty(message) && message.StartsWith("Press a channel strip's INSERT switch");
        }

        public static bool IsSessionLoadingMessage(string message)
        {
            return !string.IsNullOrEmpty(message) && message.StartsWith(HuiPluginConstants.SessionLoadingPrefix);
        }
    }
}
