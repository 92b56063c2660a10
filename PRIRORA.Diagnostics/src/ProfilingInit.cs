/*
 * Adds a PROFiling command level whose commands list and show the registered profiling stopwatches
 * and counters. The commands are chained onto the new level, and the level is added to the
 * interpreter in one expression.
 */
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics
{
    public static class ProfilingInit
    {
        public static void AddCommands()
        {
            Singleton<Interp>.Instance.AddCmd(new CmdLevel("PROFiling", "Profiling").
                AddCmd(new Cmd("ListSW", "List all registered profiling stopwatches.", ProfilingStopwatch.ListAll)).
                AddCmd(new Cmd("ShowSW", "<name> Show the details of the profiling stopwatch with this <name>", ShowStopwatch)).
                AddCmd(new Cmd("ListC", "List all registered profiling counters.", ProfilingCounter.ListAll)).
                AddCmd(new Cmd("ShowAllC", "Show all registered profiling counters.", ProfilingCounter.ShowAll)));

        }

        private static void ShowStopwatch()
        {
            // Takes the next token from the interpreter as the stopwatch name.
            ProfilingStopwatch.ShowByName(Singleton<Interp>.Instance.GetToken());
        }
    }
}
