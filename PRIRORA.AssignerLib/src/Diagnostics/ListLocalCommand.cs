/*
 * Builds a Cmd whose handler reads the name text, the -r regularity and the -d flag, passes a
 * filter built from them to the getEntries delegate, and prints the returned entries sorted by
 * name, then a count. Subclasses supply how an entry's id is read and how its details are printed.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Diagnostics
{
    /// <summary>
    /// A command listing this Assigner's functions or controls: those whose name contains the
    /// given text (case sensitive), of one regularity with -r, and with their details with -d.
    /// </summary>
    public abstract class ListLocalCommand<T> where T : class
    {
        private readonly Func<ResultOutput.Filter<T>, T[]> m_getEntries;

        protected ListLocalCommand(string name, string help, Func<ResultOutput.Filter<T>, T[]> getEntries)
        {
            m_getEntries = getEntries;
            Cmd = new Cmd(name, help, ListCmd,
                new OptionalArgument("name", "Only those whose name contains this text (case sensitive)"),
                new SwitchValueArgument('r', "regularity", "Only those of this regularity"),
                new SwitchArgument('d', "details", "Show the details of each one"));
        }

        public Cmd Cmd { get; }

        protected abstract AssignerId GetId(T entry);

        protected abstract void ShowDetails(T entry);

        private void ListCmd(UserArgumentValues args)
        {
            args.GetValueForArgument("name", out string namePart);
            bool regularityGiven = args.GetEnumValueForArgument("regularity", out AssignerRegularity regularity);
            bool details = args.ArgumentIsPresent("details");

            // The filter is handed to the supplier rather than applied here, so the supplier
            // decides which collection it runs over; a null name text, or regularityGiven being
            // false, lets every entry through that test.
            var entries = m_getEntries(all => all.Where(entry =>
                (namePart == null || GetId(entry).Name.Contains(namePart)) && (!regularityGiven || GetId(entry).Regularity == regularity)));

            // Ordinal order sorts by character code, so "Zeta" is listed before "alpha".
            foreach (var entry in entries.OrderBy(entry => GetId(entry).Name, StringComparer.Ordinal))
            {
                if (details)
                {
                    ShowDetails(entry);
                }
                else
                {
                    Console.WriteLine("  " + entry);
                }
            }

            // The count is the length of the returned array, so it matches the number of entries
            // printed.
            Console.WriteLine($"{entries.Length} found");
        }
    }
}
