/*
 * Defines the abstract base for a command argument: each has a non-empty name and help text, and
 * each subclass decides how its value is pulled from the parsed argument and switch lists into the
 * user-input map.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    public abstract class Argument
    {
        internal abstract bool ExtractArgumentValue(List<string> arguments, List<string> switches, Dictionary<string, string> userInput);

        protected Argument(string name, string help)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name), "Argument: name must not be null!");
            PriroraAssert.Assert(!string.IsNullOrEmpty(help), "Argument: help must not be null!");

            Name = name;
            Help = help;
        }

        public string Name { get; }
        public string Help { get; }

        public override string ToString()
        {
            return Name;
        }

        public virtual string HelpString(int justificationSpaces)
        {
            string argName = ToString();
            // justificationSpaces must be at least the length of ToString(), because a negative
            // count makes the string constructor throw. For example, name "file" with 10 gets 6
            // padding spaces before the tab.
            string justification = new string(' ', justificationSpaces - argName.Length);
            return $" {argName}{justification}\t{Help}";
        }
    }
}
