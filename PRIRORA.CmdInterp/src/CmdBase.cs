/*
 * Common base for commands and command levels, holding a required name and settable help text, and
 * formatting a one-line help row with the name padded to a given width.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    public abstract class CmdBase
    {
        protected CmdBase(string name, string help)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(name), "CmdBase: name must not be null!");
            PriroraAssert.Assert(!string.IsNullOrEmpty(help), "CmdBase: help must not be null!");

            Name = name;
            Help = help;
        }

        public string Name { get; }
        public string Help { get; set; }

        public virtual string HelpString(int justification)
        {
            // A justification smaller than Name.Length gives a negative count, and the string
            // constructor then throws.
            string justificationStr = new string(' ', justification - Name.Length);
            return $" {Name}{justificationStr}\t{Help}";
        }
    }
}
