/*
 * Checks adaptors that sit between a control and a function. The switch adaptors tested are
 * inverting, disableable, double-press rejecting and enum-to-switch. The value adaptors tested are
 * real to LED, real to preset switch, enum to real, and a forwarder that picks its target from an
 * enum value. Each adaptor is built over a test function, and a Probe on the adaptor's own
 * function id sends values into it and reports what it is shown. The asserts then compare what
 * reached the underlying function with what each probe displays.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class AdaptorTests
    {
        [Fact]
        public void SwitchAdaptorsPassSwitchEventsOnAsTheirCodeSays()
        {
            // Reading the instance makes sure the shared program fixture exists before any
            // assigner object is built.
            _ = ProgramFixture.Instance;
            var target = new EventAssignerFunction("AdTest.Target", AssignerRegularity.Special, 0, 0, DisplayAs.Switch);
            var received = new List<SwitchEventType>();
            // Collects every switch value the target gets, in arrival order, so the effects of all
            // three switch adaptors can be checked as one list.
            target.InputReceived += (sender, e) => received.Add(((SwitchValueEventArgs)e).SwitchValue);
            var inverted = new Probe(new InvertSwitch(target.Id, "AdTest.Inverted").InvertedFunctionId);
            var disableable = new DisableableSwitch(target.Id, "AdTest.Disableable");
            var disableableProbe = new Probe(disableable.DisableableFunctionId);
            var doublePressProbe = new Probe(new DoublePressRejectSwitch(target.Id, "AdTest.DoublePress", 60000).SwitchFunctionId);
            var enumFunction = new TestEnumFunction("AdTest.Enum", null);
            var enumSwitch = new Probe(new EnumToSwitch<ScaleType>(enumFunction.GenericAssignerFunction.Id, "AdTest.EnumSwitch", new[] { "Clf" }, ScaleType.Cliffs).SwitchAssignerFunction.Id);

            inverted.Send(SwitchValueEventArgs.Press);
            // Off sent to the target's displays is checked through the inverted probe, which the
            // test expects to show LampFlash.
            target.SendToDisplays(LedValueEventArgs.Off);
            disableableProbe.Send(SwitchValueEventArgs.Press);
            // Disabling falls between the two presses on the disableable probe, and the two
            // double-press presses follow each other well inside the 60000 window.
            disableable.SetAdaptorFunctionDisable(true);
            disableableProbe.Send(SwitchValueEventArgs.Press);
            doublePressProbe.Send(SwitchValueEventArgs.Press);
            doublePressProbe.Send(SwitchValueEventArgs.Press);
            // Taken before the press so the assert can compare the Cliffs LED before (Off) and
            // after (On) the enum is set.
            var enumLedBefore = enumSwitch.Led;
            enumSwitch.Send(SwitchValueEventArgs.Press);

            Assert.Equal(new[] { SwitchEventType.Release, SwitchEventType.Press, SwitchEventType.Release, SwitchEventType.Press }, received);
            Assert.Equal(LedStatus.LampFlash, inverted.Led);
            Assert.Equal((LedStatus.Off, LedStatus.On), (enumLedBefore, enumSwitch.Led));
            Assert.Equal(ScaleType.Cliffs, enumFunction.CurrentEnumValue.EnumValue);
        }

        [Fact]
        public void ValueAdaptorsTurnOneKindOfValueIntoAnother()
        {
            _ = ProgramFixture.Instance;
            var real = new TestRealFunction("AdTest.Real", 0, 0, 10);
            var otherReal = new TestRealFunction("AdTest.OtherReal", 0, 0, 10);
            // The table has one threshold, 5 mapped to On, with Off as the default; the preset of
            // 7 set below is expected to light the lamp.
            var led = new Probe(new RealToLed(real.GenericAssignerFunction.Id, "AdTest.RealLamp", new[] { "Lvl" },
                new SortedDictionary<double, LedValueEventArgs> { { 5, LedValueEventArgs.On } }, LedValueEventArgs.Off).LedFunction.Id);
            var preset = new Probe(new RealToSwitch(real.GenericAssignerFunction.Id, "AdTest.RealSwitch", new[] { "Pre" }, 7).SwitchFunction.Id);
            var enumFunction = new TestEnumFunction("AdTest.EnumForReal", new[] { ScaleType.Linear, ScaleType.Cliffs });
            // The real sent here is used as an index into the enum function's value list: 1 picks
            // Cliffs, the second entry.
            var enumAsReal = new Probe(new EnumToReal<ScaleType>(enumFunction.GenericAssignerFunction.Id, "AdTest.EnumReal").RealAssignerFunction.Id);
            var singleEntry = new TestEnumFunction("AdTest.SingleEntry", new[] { ScaleType.Cliffs });
            var singleEntryAsReal = new Probe(new EnumToReal<ScaleType>(singleEntry.GenericAssignerFunction.Id, "AdTest.SingleEntryReal").RealAssignerFunction.Id);
            singleEntry.SetValue(EnumValueEventArgs<ScaleType>.GetEnumValueEventArgs(ScaleType.Cliffs));
            // The selector maps Linear to target 0 (real) and any other value to target 1
            // (otherReal), using the enum function's current value.
            var forwarding = new Probe(new FunctionForwardingAssignerFunction<EnumValueEventArgs<ScaleType>>(new FunctionId("AdTest.Forward", AssignerRegularity.Special, 0, 0),
                enumFunction.GenericAssignerFunction.Id, e => e.EnumValue == ScaleType.Linear ? 0 : 1,
                new[] { real.GenericAssignerFunction.Id, otherReal.GenericAssignerFunction.Id }).Id);

            preset.Send(SwitchValueEventArgs.Press);
            var ledAtPreset = (led.Led, preset.Led);
            // This must come before the forward: it sets the enum to Cliffs, so the 4 sent next
            // goes to otherReal while real keeps the preset 7.
            enumAsReal.Send(new RealValueEventArgs(1));
            forwarding.Send(new RealValueEventArgs(4));

            Assert.Equal((7.0, LedStatus.On, LedStatus.On), (real.Value, ledAtPreset.Item1, ledAtPreset.Item2));
            Assert.Equal(ScaleType.Cliffs, enumFunction.CurrentEnumValue.EnumValue);
            Assert.Equal("Cliffs", ((CustomStringRealValueEventArgs)enumAsReal.Shown).CustomString);
            Assert.Equal(0, singleEntryAsReal.Real);
            Assert.Equal((7.0, 4.0, 4.0), (real.Value, otherReal.Value, forwarding.Real));
        }
    }
}
