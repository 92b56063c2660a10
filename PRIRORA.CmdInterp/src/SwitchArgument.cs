using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A flag such as -e: present or not. Flags may be bundled, as in -ab.
    /// </summary>
    public class SwitchArgument : Argument
    {
        public SwitchArgument(char switchFlag, string name, string help)
            : base(name, help)
        {
            SwitchFlag = switchFlag;
        }

        public char SwitchFlag { get; }

        internal override bool ExtractArgumentValue(List<string> arguments, List<string> switches, Dictionary<string, string> userInput)
        {
            if (!switches.SwitchIsPresent(SwitchFlag))
            {
                return true;
            }

            userInput[Name] = string.Empty;

            // The flag is taken out of the bundle (or the valued switch) it came in, so only
            // unused switches are left over.
            var index = switches.FindIndex(s => (s.Length < 2 || s[1] != ' ') ? s.Contains(SwitchFlag) : s[0] == SwitchFlag);
            var remaining = switches[index].Length > 2 && switches[index][1] == ' ' ? string.Empty : new string(switches[index].Where(c => c != SwitchFlag).ToArray());
            if (remaining.Length == 0)
            {
                switches.RemoveAt(index);
            }
            else
            {
                switches[index] = remaining;
            }

            return true;
        }

        public override string ToString()
        {
            return "-" + SwitchFlag + " (" + Name + ")";
        }
    }
}
