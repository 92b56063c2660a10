/*
 * Exercises group assignment. A control group holding a nested control group is assigned to a
 * function group with a swap point; the swap point is then changed, the assignment is cleared, and
 * a group naming a missing group is shown. Groups assign on the manager's worker thread, so each
 * step is polled for with WaitFor before the next one starts. The Groups Show command output
 * confirms the resulting state.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class AssignerGroupsTests
    {
        /// <summary>
        /// Groups assign on the group manager's worker thread.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            // Polls every 10 ms for up to 5 seconds. The final Assert checks once more, so a
            // timeout fails the test instead of passing quietly.
            var stopwatch = Stopwatch.StartNew();
            while (!condition() && stopwatch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        [Fact]
        public void ControlGroupsTakeFunctionGroupsAndTheirSwappedSubGroups()
        {
            _ = ProgramFixture.Instance;
            var functions = new TestRealFunction[5];
            for (var i = 0; i < functions.Length; i++)
            {
                // Each function is given its index as the second argument, and the waits below
                // read that back as the value.
                functions[i] = new TestRealFunction("AgTest.F" + i, i, -10, 10);
            }
            // All three probes start on F0, so a change in their reading shows that the group
            // assignment has reached them.
            var (a, b, c) = (new Probe(functions[0].GenericAssignerFunction.Id), new Probe(functions[0].GenericAssignerFunction.Id), new Probe(functions[0].GenericAssignerFunction.Id));
            var subControls = new ControlGroup("AgTest.SubControls", AssignerRegularity.Special, 0, 0).AddControl(c.Id);
            // Controls pair with functions in order: a with F1, b with F2, and c, through the
            // nested group, with F3 at the swap point, giving the awaited 1, 2, 3.
            var controls = new ControlGroup("AgTest.Controls", AssignerRegularity.Special, 0, 0).AddControl(a.Id).AddControl(b.Id).AddControlGroup(subControls);
            var firstSub = new FunctionGroup("AgTest.Sub1", AssignerRegularity.Special, 0, 0).AddFunction(functions[3].GenericAssignerFunction.Id);
            var secondSub = new FunctionGroup("AgTest.Sub2", AssignerRegularity.Special, 0, 0).AddFunction(functions[4].GenericAssignerFunction.Id);
            var group = new FunctionGroup("AgTest.Functions", AssignerRegularity.Special, 0, 0)
                .AddFunction(functions[1].GenericAssignerFunction.Id).AddFunction(functions[2].GenericAssignerFunction.Id).AddFunctionGroup(firstSub, "Sub");

            GroupManager.Instance.Assign(controls, group);
            WaitFor(() => (a.Real, b.Real, c.Real) == (1, 2, 3));
            // Swapping the Sub point to the second sub group is expected to move c from F3 to F4.
            group.Swap("Sub", secondSub.Id);
            WaitFor(() => c.Real == 4);

            var shown = ProgramFixture.Run("Groups Show AgTest.Functions", "Groups Show AgTest.Controls");
            Assert.Contains(" AgTest.F2", shown);
            Assert.Contains("Name:\"AgTest.Sub2\" Regularity:Special Regular:0 Index:0 (SwapPoint \"Sub\")", shown);
            Assert.Contains("Currently assigned to FunctionGroup:", shown);
            Assert.Same(controls, GroupManager.Instance.FindControlGroup(new ControlGroupId("AgTest.Controls", AssignerRegularity.Special, 0, 0)));

            // Assigning null clears the controls, and they then show the assigner's NoFunction.
            GroupManager.Instance.Assign(controls, null);
            WaitFor(() => a.Function == Assigner.TheAssigner.NoFunction && c.Function == Assigner.TheAssigner.NoFunction);
            Assert.Contains("Currently applying \"No Function\" to all Controls", ProgramFixture.Run("Groups Show AgTest.Controls"));

            // A contained group id that no group answers to is shown as missing and skipped.
            var withMissing = new ControlGroup("AgTest.WithMissing", AssignerRegularity.Special, 0, 0).AddControl(a.Id).AddControlGroup("AgTest.NoSuchGroup");
            GroupManager.Instance.Assign(withMissing, null);
            var shownMissing = ProgramFixture.Run("Groups Show AgTest.WithMissing");
            Assert.Contains("Currently applying \"No Function\" to all Controls", shownMissing);
            Assert.Contains("    MISSING", shownMissing);
        }
    }
}
