/*
 * Lists controls through ListLocalCommand and identifies each by its Id; with details, a control
 * is printed and then the id of its function, or "nothing" when Function is null.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Diagnostics
{
    public class ListLocalControlsCommand : ListLocalCommand<AssignableControl>
    {
        public ListLocalControlsCommand(string name, string help, Func<ResultOutput.Filter<AssignableControl>, AssignableControl[]> getControls)
            : base(name, help, getControls)
        {
        }

        protected override AssignerId GetId(AssignableControl entry) => entry.Id;

        protected override void ShowDetails(AssignableControl entry)
        {
            Console.WriteLine("  " + entry);
            Console.WriteLine("    Assigned to: " + (entry.Function?.Id.ToString() ?? "nothing"));
        }
    }
}
