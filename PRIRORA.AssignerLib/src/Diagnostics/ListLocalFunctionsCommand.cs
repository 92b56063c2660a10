/*
 * Lists functions through ListLocalCommand and identifies each by its Id; with details, each
 * function prints itself through Show with a two-space indent.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Diagnostics
{
    public class ListLocalFunctionsCommand : ListLocalCommand<AssignableFunction>
    {
        public ListLocalFunctionsCommand(string name, string help, Func<ResultOutput.Filter<AssignableFunction>, AssignableFunction[]> getFunctions)
            : base(name, help, getFunctions)
        {
        }

        protected override AssignerId GetId(AssignableFunction entry) => entry.Id;

        protected override void ShowDetails(AssignableFunction entry) => entry.Show("  ");
    }
}
