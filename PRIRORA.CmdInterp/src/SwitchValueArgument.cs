/*
 * Finds the value of the argument's flag among the remaining switches, stores it under the
 * argument's name and removes that switch entry, so only unused switches are left. A missing flag
 * is not an error.
 */
using System.Collections.Generic;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A flag followed by a value, as in -n 5. Optional: absent when not typed.
    /// </summary>
    public class SwitchValueArgument : Argument
    {
        public SwitchValueArgument(char switchFlag, string name, string help)
            : base(name, help)
        {
            SwitchFlag = switchFlag;
        }

        public char SwitchFlag { get; }

        internal override bool ExtractArgumentValue(List<string> arguments, List<string> switches, Dictionary<string, string> userInput)
        {
            if (switches.GetSwitchValue(SwitchFlag, out string value))
            {
                userInput[Name] = value;
                // The removed entry has the form flag, space, value, e.g. "n 5". The length check
                // keeps a bare flag bundle such as "n" from matching.
                switches.RemoveAt(switches.FindIndex(s => s.Length > 2 && s[1] == ' ' && s[0] == SwitchFlag));
            }

            return true;
        }

        public override string ToString()
        {
            return "-" + SwitchFlag + " <" + Name + ">";
        }
    }
}
