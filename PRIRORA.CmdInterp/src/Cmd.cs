/*
 * A leaf command that runs a callback. The callback is either parameterless, or it takes
 * UserArgumentValues built from the argument definitions given to the constructor. Only one of the
 * two callbacks is set, and a null definitions array marks the parameterless form. ToString builds
 * the detailed help text, with each argument padded to the longest argument name.
 */
using System;
using System.Linq;
using System.Text;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    public class Cmd : CmdBase
    {
        public Cmd(string name, string help, CmdDelegate cmd)
            : base(name, help)
        {
            PriroraAssert.Assert(cmd != null);
            PriroraAssert.Assert(!name.Contains(' '), "Command names must not have spaces");

            m_callback = cmd;
            m_callbackWithArgs = null;
            m_argumentDefs = null;
        }

        public Cmd(string name, string help, CmdArgsDelegate cmd, params Argument[] argumentDefs)
            : base(name, help)
        {
            PriroraAssert.Assert(cmd != null);
            PriroraAssert.Assert(argumentDefs != null);
            PriroraAssert.Assert(!name.Contains(' '), "Command names must not have spaces");

            m_callback = null;
            m_callbackWithArgs = cmd;
            m_argumentDefs = argumentDefs;
        }

        public void Call()
        {
            // A null definitions array selects the parameterless callback. An empty array still
            // goes through UserArgumentValues.
            if (m_argumentDefs == null)
                m_callback();
            else
            {
                UserArgumentValues userArguments = new UserArgumentValues(m_argumentDefs);
                // The callback is not called when the parsed user values are not Valid.
                if (userArguments.Valid)
                    m_callbackWithArgs(userArguments);
            }

            // The blank line is written after every call, including one whose callback was
            // skipped.
            Console.WriteLine();
        }

        public override string ToString()
        {
            StringBuilder helpStr = new StringBuilder();

            helpStr.AppendLine(" " + Help);
            helpStr.AppendLine();

            if (m_argumentDefs != null)
            {
                if (m_argumentDefs.Length > 0)
                {
                    // The width is the longest argument ToString length. For example, arguments
                    // "a" and "count" give 5, so "a" is padded with 4 spaces.
                    int justify = m_argumentDefs.OrderBy(arg => arg.ToString().Length).Last().ToString().Length;

                    foreach (Argument arg in m_argumentDefs)
                        helpStr.AppendLine(arg.HelpString(justify));
                }
            }

            return helpStr.ToString();
        }

        private readonly CmdDelegate m_callback;
        private readonly CmdArgsDelegate m_callbackWithArgs;
        private readonly Argument[] m_argumentDefs;
    }
}
