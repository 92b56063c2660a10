/*
 * Helpers over raw switch tokens. A token whose second character is a space carries a value after
 * its flag character. Any other token is a group of flag characters.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    internal static class Extensions
    {
        internal static IEnumerable<string> WithoutValue(this IEnumerable<string> switches)
        {
            return switches.Where(s => s.Length < 2 || s[1] != ' ');
        }

        internal static IEnumerable<string> WithValue(this IEnumerable<string> switches)
        {
            // A length above 2 excludes a bare "o " that has no value after the space.
            return switches.Where(s => s.Length > 2 && s[1] == ' ');
        }

        internal static bool SwitchIsPresent(this IEnumerable<string> switches, char switchFlag)
        {
            PriroraAssert.Assert(switches != null, "Extensions.SwitchIsPresent: switches must not be null!");

            string[] switchesArr = switches.ToArray();
            // A flag is present if it appears anywhere in a valueless token, so "vx" sets both v
            // and x. It is also present if it is the first character of a valued token such as "o
            // file".
            return switchesArr.WithoutValue().Any(s => s.Any(c => c == switchFlag)) || switchesArr.WithValue().Any(s => s[0] == switchFlag);
        }

        internal static bool GetSwitchValue(this IEnumerable<string> switches, char switchFlag, out string value)
        {
            PriroraAssert.Assert(switches != null, "Extensions.GetSwitchValue: switches must not be null!");

            string[] textValues = switches.WithValue().Where(s => s[0] == switchFlag).ToArray();

            if (textValues.Length == 0)
            {
                value = null;
                return false;
            }

            // Only the first matching valued token is used, and the text after the flag and space
            // is trimmed. For example, "o  out.txt " yields "out.txt".
            value = textValues[0].Substring(2).Trim();
            return true;
        }
    }
}
