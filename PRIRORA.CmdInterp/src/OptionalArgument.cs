using System.Collections.Generic;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A positional argument that may be left out: it takes the next unused token if there is one.
    /// </summary>
    public class OptionalArgument : Argument
    {
        public OptionalArgument(string name, string help)
            : base(name, help)
        {
        }

        internal override bool ExtractArgumentValue(List<string> arguments, List<string> switches, Dictionary<string, string> userInput)
        {
            if (arguments.Count > 0)
            {
                userInput[Name] = arguments[0];
                arguments.RemoveAt(0);
            }

            return true;
        }

        public override string ToString()
        {
            return "[" + Name + "]";
        }
    }
}
