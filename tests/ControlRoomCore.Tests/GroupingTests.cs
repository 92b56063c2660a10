/*
 * Tests how functions move together. It covers master/slave groupings (offset, factor, lockout and
 * VCA), a link group with suspension and an inhibiting member, an intercancel set of switches, and
 * an overrider and forcer holding a bool function. Each slave's grouping is cast to
 * MasterSlaveGenericGrouping so its master can be added after both functions exist. The asserts
 * read the slave's grouped Value, and for the offset slave also its ungrouped value.
 */
using System.Linq;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class GroupingTests
    {
        /// <summary>
        /// Builds a -100..100 function with the NoGroupingMasterSlave class used here for every
        /// master.
        /// </summary>
        private static TestRealFunction Master(string name, double initValue) =>
            new TestRealFunction(name, initValue, -100, 100, groupingClass: GenericFunctionGroupingClass.NoGroupingMasterSlave);

        [Fact]
        public void MastersMoveTheirSlavesByOffsetFactorAndVcaUnlessLockedOut()
        {
            _ = ProgramFixture.Instance;
            var (offsetMaster, factorMaster, lockoutMaster, vcaMaster) = (Master("GrTest.M1", 0), Master("GrTest.M2", 2), Master("GrTest.M3", 0), Master("GrTest.M4", 0));
            var offsetSlave = new TestRealFunction("GrTest.S1", 0, -100, 100, groupingClass: GenericFunctionGroupingClass.OffsetRelativeGrouping);
            var factorSlave = new TestRealFunction("GrTest.S2", 4, -100, 100, groupingClass: GenericFunctionGroupingClass.FactorRelativeGrouping);
            // The lockout slave keeps no storage and gets an offset grouping wrapped with a
            // MasterLevelGroupLockout.
            var lockedSlave = new TestRealFunction("GrTest.S3", 0, -100, 100, gf => new NoGenericStorage(gf), gf => new OffsetRelativeMasterSlaveGenericGrouping(gf, new MasterLevelGroupLockout(5)));
            // The VCA slave's grouping has AutoNullMasterAssignments set, and its master is added
            // with a second argument of true.
            var vcaSlave = new TestRealFunction("GrTest.S4", 0, -100, 100, gf => new NoGenericStorage(gf), gf => new RealVcaMasterSlaveGenericGrouping(gf, true) { AutoNullMasterAssignments = true });
            ((MasterSlaveGenericGrouping)offsetSlave.GenericGrouping).AddMaster(offsetMaster);
            ((MasterSlaveGenericGrouping)factorSlave.GenericGrouping).AddMaster(factorMaster);
            ((MasterSlaveGenericGrouping)lockedSlave.GenericGrouping).AddMaster(lockoutMaster);
            // The VCA master is already at 5 when the slave joins. The slave stays at 0 on
            // joining, and when the master later goes to 8, the slave shows only the rise of 3.
            vcaMaster.SetValue(new RealValueEventArgs(5));
            ((MasterSlaveGenericGrouping)vcaSlave.GenericGrouping).AddMaster(vcaMaster, true);
            var vcaSlaveWhenGrouped = vcaSlave.Value;

            // The offset slave follows its master from 0 to 6 and shows 6, while its own ungrouped
            // value stays 0. The factor slave scales its 4 by the master's 3/2 and shows 6.
            offsetMaster.SetValue(new RealValueEventArgs(6));
            factorMaster.SetValue(new RealValueEventArgs(3));
            lockoutMaster.SetValue(new RealValueEventArgs(8));
            // The locked slave is set to 2 after its master reached 8, yet it is expected to show
            // 8.
            lockedSlave.SetValue(new RealValueEventArgs(2));
            vcaMaster.SetValue(new RealValueEventArgs(8));

            Assert.Equal((6.0, 0.0), (offsetSlave.Value, ((RealValueEventArgs)offsetSlave.CurrentUngroupedValue).RealValue));
            Assert.Equal(6, factorSlave.Value);
            Assert.Equal(8, lockedSlave.Value);
            Assert.Equal((0.0, 3.0), (vcaSlaveWhenGrouped, vcaSlave.Value));
        }

        [Fact]
        public void LinkGroupsAndIntercancelSetsMoveTheirMembers()
        {
            _ = ProgramFixture.Instance;
            var (first, second, inhibited) = (new TestRealFunction("GrTest.L1", 0, 0, 10), new TestRealFunction("GrTest.L2", 1, 0, 10), new TestRealFunction("GrTest.L3", 1, 0, 10));
            var linkGroup = new LinkGroup();
            linkGroup.AddFunction(first.GenericAssignerFunction);
            linkGroup.AddFunction(second.GenericAssignerFunction);
            linkGroup.AddFunction(inhibited.GenericAssignerFunction);
            // InhibitRespond keeps this member in the group, but as the assert shows, it stays at
            // 1 when first moves.
            inhibited.LinkingBehaviour = GenericFunction.LinkingInhibits.InhibitRespond;
            var intercancelSet = new IntercancelSet();
            var switches = new[] { "GrTest.I1", "GrTest.I2", "GrTest.I3" }
                .Select(name => new SwitchBoolGenericFunction(name, AssignerRegularity.Special, 0, 0, new[] { name }, intercancelSet: intercancelSet)).ToArray();

            // first goes from 0 to 5, and second follows by the same +5, from 1 to 6.
            new Probe(first.GenericAssignerFunction.Id).Send(new RealValueEventArgs(5));
            // While the link is suspended, the move to 7 reaches first only, so second stays at 6.
            linkGroup.LinkSuspended = true;
            new Probe(first.GenericAssignerFunction.Id).Send(new RealValueEventArgs(7));
            // Turning switch 1 on turns switch 0 off. The later False on switch 1 still leaves it
            // on, per the expected values.
            switches[0].SetValue(BoolValueEventArgs.True);
            switches[1].SetValue(BoolValueEventArgs.True);
            switches[1].SetValue(BoolValueEventArgs.False);

            Assert.Equal((7.0, 6.0, 1.0), (first.Value, second.Value, inhibited.Value));
            Assert.Equal(new[] { false, true, false }, switches.Select(function => function.CurrentBoolValue.BoolValue));
        }

        [Fact]
        public void OverridersAndForcersHoldABoolFunctionWhileAnySourceApplies()
        {
            _ = ProgramFixture.Instance;
            var function = new TestOverridableBool("GrTest.Overridable");
            var probe = new Probe(function.GenericAssignerFunction.Id);
            var overrider = new BoolGenericFunctionOverrider(function, true, "test override");
            var forcer = new BoolGenericFunctionForcer(function, true, "test force");

            // Restrictions are held per source key. Removing a while b is still applied keeps the
            // override, which reads true, not locally on, and with invalid input. Only removing b
            // brings the value back to false.
            overrider.ApplyRestriction("a");
            overrider.ApplyRestriction("b");
            overrider.RemoveRestriction("a");
            var whileOverridden = (function.CurrentBoolValue.BoolValue, function.LocallyOnWithoutGrouping, probe.Prepared.InputValid);
            overrider.RemoveRestriction("b");
            var afterOverride = function.CurrentBoolValue.BoolValue;
            // After the forcer's one source is applied and removed, the function is left locally
            // on, with its LED lit and input valid again.
            forcer.ApplyRestriction("a");
            forcer.RemoveRestriction("a");

            Assert.Equal((true, false, InputValidity.Invalid), whileOverridden);
            Assert.False(afterOverride);
            Assert.Equal((true, LedStatus.On, InputValidity.Valid), (function.LocallyOnWithoutGrouping, probe.Led, probe.Prepared.InputValid));
        }
    }
}
