/*
 * Maps a supervisor message to a text prefix by looking up its runtime type in a fixed table.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Provides the mechanism to get a text prefix for translated supervisor messages.
    /// </summary>
    public static class MsgPrefix
    {
        public static string GetMsgPrefix(MsgEventArgs msg)
        {
            string msgPrefix = string.Empty;
            string text;

            // The lookup matches the exact runtime type, so a subclass of a listed type, or any
            // unlisted type, gets an empty prefix.
            if (s_prefixes.TryGetValue(msg.GetType(), out text))
                msgPrefix = text;

            return msgPrefix;
        }

        private static readonly Dictionary<Type, string> s_prefixes = new Dictionary<Type, string>
        {
            {typeof(ErrorMsgEventArgs), "ERROR: "},
            {typeof(WarningMsgEventArgs), "Warning: "},
            {typeof(DebugMsgEventArgs), "Debug: "},
            {typeof(DebugErrorMsgEventArgs), "DEBUG: "},
        };
    }
}
