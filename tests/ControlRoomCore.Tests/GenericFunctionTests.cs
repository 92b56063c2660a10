/*
 * Drives functions end to end through Probes: one control sends a value, and the test reads what
 * the function shows on the same control or another one assigned to the same id. It covers real
 * clamping and prepare data, switch, enum, text and trigger functions, fallbacks for values a
 * function will not take, and integer and scroll assigner functions. Each test first reads
 * ProgramFixture.Instance, so the program's start-up has run before any function is built.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.GenericFunctionLib.Specialisations;
using PRIRORA.NetworkTypes;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class GenericFunctionTests
    {
        [Fact]
        public void ControlsDriveGenericFunctionsAndEveryAssignedControlShowsThem()
        {
            _ = ProgramFixture.Instance;
            var real = new TestRealFunction("GfTest.Real", 0, -10, 10);
            // Two Probes share one id. realInput only sends and realDisplay only reads, which
            // shows that a value sent from one control reaches another control on the same
            // function.
            var (realInput, realDisplay) = (new Probe(real.GenericAssignerFunction.Id), new Probe(real.GenericAssignerFunction.Id));
            var switchFunction = new SwitchBoolGenericFunction("GfTest.Switch", AssignerRegularity.Special, 0, 0, new[] { "Sw" });
            var switchProbe = new Probe(switchFunction.GenericAssignerFunction.Id);
            var enumFunction = new TestEnumFunction("GfTest.Enum", new[] { ScaleType.Linear, ScaleType.Cliffs });
            var enumProbe = new Probe(enumFunction.GenericAssignerFunction.Id);
            var text = new TestTextFunction("GfTest.Text");
            var textProbe = new Probe(text.GenericAssignerFunction.Id);
            var triggers = 0;
            var trigger = new LedEventTriggerSwitchGenericFunction("GfTest.Trigger", AssignerRegularity.Special, 0, 0, new[] { "Go" }, () => triggers++);
            var triggerProbe = new Probe(trigger.GenericAssignerFunction.Id);

            // 12 is above the maximum of 10, so realDisplay shows the clamped 10.
            realInput.Send(new RealValueEventArgs(12));
            switchProbe.Send(SwitchValueEventArgs.On);
            enumProbe.Send(EnumValueEventArgs<ScaleType>.GetEnumValueEventArgs(ScaleType.Cliffs));
            textProbe.Send(new TextValueEventArgs("hello"));
            // Press runs the trigger's action once, counted in triggers, and turns its LED on.
            triggerProbe.Send(SwitchValueEventArgs.Press);

            Assert.Equal(10, realDisplay.Real);
            var realPrepare = Assert.IsType<RealPrepareEventArgs>(realDisplay.Prepared);
            // The prepare event carries the range given at construction and the name as its only
            // legend.
            Assert.Equal((InputValidity.Valid, -10.0, 10.0, DisplayUnits.Value), (realPrepare.InputValid, realPrepare.TravelMin, realPrepare.TravelMax, realPrepare.DisplayUnits));
            Assert.Equal(new[] { "GfTest.Real" }, realPrepare.Legends);
            Assert.Equal(LedStatus.On, switchProbe.Led);
            Assert.Equal(DisplayAs.Switch, switchProbe.Prepared.DisplayAs);
            Assert.Equal(ScaleType.Cliffs, ((EnumValueEventArgs<ScaleType>)enumProbe.Shown).EnumValue);
            Assert.Equal(new[] { ScaleType.Linear, ScaleType.Cliffs }, ((EnumPrepareEventArgs<ScaleType>)enumProbe.Prepared).ValidEnumEntries);
            Assert.Equal("hello", ((TextValueEventArgs)textProbe.Shown).TxtValue);
            Assert.Equal((1, LedStatus.On), (triggers, triggerProbe.Led));

            // Values a function does not take fall back as its code says.
            enumProbe.Send(EnumValueEventArgs<ScaleType>.GetEnumValueEventArgs(ScaleType.Logarithmic));
            textProbe.Send(new TextValueEventArgs(string.Empty));
            triggerProbe.Send(SwitchValueEventArgs.Release);
            // Logarithmic is not a valid entry, so the enum shows Linear rather than the previous
            // Cliffs. The empty text brings back init, and Release turns the trigger LED off.
            Assert.Equal(ScaleType.Linear, ((EnumValueEventArgs<ScaleType>)enumProbe.Shown).EnumValue);
            Assert.Equal("init", ((TextValueEventArgs)textProbe.Shown).TxtValue);
            Assert.Equal(LedStatus.Off, triggerProbe.Led);
        }

        [Fact]
        public void IntAndScrollFunctionsTakeTheirInput()
        {
            _ = ProgramFixture.Instance;
            var received = new List<int>();
            // received.Add is the callback, so each integer the function takes is appended in
            // order.
            var intFunction = new EventIntAssignerFunction("AfTest.Int", AssignerRegularity.Special, 0, 0, received.Add);
            // With 5 as the start value and 0..10 as the range, a scroll of 3 gives 8.
            var scroll = new ScrollInputRealOutputAssignerFunction("AfTest.Scroll", AssignerRegularity.Special, 0, 0, DisplayAs.Real, 5, 0, 10);
            var scrollProbe = new Probe(scroll.Id);

            new Probe(intFunction.Id).Send(new IntValueEventArgs(7));
            scrollProbe.Send(new ScrollValueEventArgs(3));

            Assert.Equal(new[] { 7 }, received);
            Assert.Equal(8, scrollProbe.Real);
        }
    }
}
