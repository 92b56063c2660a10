/*
 * Takes the first remaining positional token as the value of a required argument and removes it,
 * so the next positional argument reads the token after it. If no token is left, it prints the
 * argument's usage and returns false.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A positional argument that must be given: it takes the next unused token.
    /// </summary>
    public class MandatoryArgument : Argument
    {
        public MandatoryArgument(string name, string help)
            : base(name, help)
        {
        }

        internal override bool ExtractArgumentValue(List<string> arguments, List<string> switches, Dictionary<string, string> userInput)
        {
            if (arguments.Count == 0)
            {
                Console.WriteLine("Missing argument <{0}>: {1}", Name, Help);
                return false;
            }

            // A value already stored under the same name is overwritten.
            userInput[Name] = arguments[0];
            arguments.RemoveAt(0);
            return true;
        }

        public override string ToString()
        {
            return "<" + Name + ">";
        }
    }
}
