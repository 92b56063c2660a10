using System.Collections.Generic;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// The messages the DAW writes across the HUI plugin display instead of plugin data, each line
    /// up to 40 characters in four 10-character zones. A message whose upper line is partial goes
    /// on in the lower line.
    /// </summary>
    public static class HuiPluginConstants
    {
        /// <summary>
        /// The start of the message shown while a session loads; the rest varies.
        /// </summary>
        public const string SessionLoadingPrefix = "Session loading";

        private const string InsertSelectUpper = "Press a channel strip's INSERT switch";

        public static readonly IReadOnlyList<string> UpperDawMsgsToDisplayMsgs = new[]
        {
            InsertSelectUpper,
            SessionLoadingPrefix,
        };

        public static readonly IReadOnlyList<string> LowerDawMsgsToDisplayMsgs = new[]
        {
            "to choose the plug-ins to edit",
        };

        public static readonly IReadOnlySet<string> AllUpperPartialMessagesSet = new HashSet<string>
        {
            InsertSelectUpper,
        };
    }
}
