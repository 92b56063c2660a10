/*
 * Tests the meter value cache and what sits around it. It covers per-slot level, peak hold and
 * overload, overload latching and its event, resets, the Overloads commands and the global
 * overload LED, hold durations set through the meter settings functions, and the dB-to-fill table
 * scales. NewCache builds a fresh cache, and Slot reads back one slot written with UpdateMeter.
 * The RegisterMetering and settings tests also go through the program's shared MeterSlots and
 * MeterSettings.
 */
using System;
using System.Linq;
using PRIRORA.MeterSlotsLib;
using PRIRORA.MeterSlotsLib.ConsoleSettings;
using PRIRORA.NetworkTypes;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class MeteringTests
    {
        /// <summary>
        /// Only LatchOverloads differs between the caches built here; the profile is otherwise the
        /// same DSP, logarithmic one.
        /// </summary>
        private static MeterValuesCache NewCache(bool latchOverloads) =>
            new MeterValuesCache(new MeteringProfile(MeterDomain.Dsp, 2, 4, 1) { SignalFormat = SignalFormat.Logarithmic, LatchOverloads = latchOverloads });

        /// <summary>
        /// Reads one slot's level, peak and overload; .Value requires the slot to have contents.
        /// </summary>
        private static (double Level, double Peak, bool Overload) Slot(MeterValuesCache cache, int slot)
        {
            var contents = cache.GetRawPeakOverloadValue(new MeterEntry(1, slot, 0)).Value;
            return (contents.Level, contents.Peak, contents.IsOverload);
        }

        [Fact]
        public void MeterValuesGiveLevelPeakHoldAndOverloadsLatchedAsTheProfileSays()
        {
            _ = ProgramFixture.Instance;
            var latching = NewCache(true);
            var plain = NewCache(false);
            var latched = new System.Collections.Generic.List<MeterEntry>();
            latching.LatchedOverloadActivated += (sender, e) => latched.Add(e.MeterEntry);

            // After -20, -10 and -30, the level is the last value, -30, and the peak holds the
            // highest, -10.
            foreach (var value in new[] { -20.0, -10.0, -30.0 })
            {
                latching.UpdateMeter(1, 0, value, null, null);
            }
            // Overload true, then false: the latching cache keeps the overload and raises
            // LatchedOverloadActivated once, while the plain cache clears it.
            latching.UpdateMeter(1, 1, -5, null, true);
            latching.UpdateMeter(1, 1, -40, null, false);
            plain.UpdateMeter(1, 1, -5, null, true);
            plain.UpdateMeter(1, 1, -40, null, false);
            // A level of 1.5 with no overload argument is still reported as an overload.
            plain.UpdateMeter(1, 2, 1.5, null, null);

            Assert.Equal((-30.0, -10.0, false), Slot(latching, 0));
            Assert.Equal((-40.0, -5.0, true), Slot(latching, 1));
            Assert.Equal(new[] { new MeterEntry(MeterDomain.Dsp, 1, 1) }, latched);
            Assert.False(Slot(plain, 1).Overload);
            Assert.True(Slot(plain, 2).Overload);
            // Slot 9 was never written, and its raw value reads 0.
            Assert.Equal(0.0, latching.GetRawMeterValue(new MeterEntry(1, 9, 0)));
        }

        [Fact]
        public void PeakHoldAndLatchedOverloadsReset()
        {
            _ = ProgramFixture.Instance;
            var cache = NewCache(true);
            cache.UpdateMeter(1, 0, -10, null, true);
            cache.UpdateMeter(1, 0, -30, null, null);
            cache.UpdateMeter(1, 1, -12, null, null);

            // ResetPeakHold leaves the peak NaN, and ResetLatchedOverload returns true after
            // clearing a latch. Reset empties slot 1's level to NaN while slot 0 keeps -30. A
            // cache that does not latch returns false from ResetLatchedOverload.
            cache.ResetPeakHold(new MeterEntry(1, 0, 0));
            Assert.True(double.IsNaN(Slot(cache, 0).Peak));
            Assert.True(cache.ResetLatchedOverload(1, 0));
            Assert.False(Slot(cache, 0).Overload);
            cache.Reset(1, 1);
            Assert.True(double.IsNaN(Slot(cache, 1).Level));
            Assert.Equal(-30.0, Slot(cache, 0).Level);
            Assert.False(NewCache(false).ResetLatchedOverload(1, 0));
        }

        [Fact]
        public void OverloadsShowAndResetAtThePrompt()
        {
            _ = ProgramFixture.Instance;
            // The cache is registered with MeterSlots, where GetMeterOverload and the Overloads
            // commands reach it. The global LED is read through a Probe on the SystemWide
            // MeterGlobalOverload id.
            var cache = MeterSlots.RegisterMetering(new MeteringProfile(MeterDomain.Dsp, 2, 8, 1) { SignalFormat = SignalFormat.Logarithmic, LatchOverloads = true });
            var globalLed = new Probe(new FunctionId("MeterGlobalOverload", AssignerRegularity.SystemWide));
            var entry = new MeterEntry(1, 3, 0);

            // One overload on slot 3 appears in Overloads Show by its entry text, lights the
            // global LED and sets GetMeterOverload; Overloads Reset undoes all three.
            cache.UpdateMeter(1, 3, 2, null, true);
            Assert.Contains(entry.ToString(), ProgramFixture.Run("Overloads Show"));
            Assert.Equal(LedStatus.On, globalLed.Led);
            Assert.True(MeterSlots.GetMeterOverload(entry));

            ProgramFixture.Run("Overloads Reset");
            Assert.DoesNotContain(entry.ToString(), ProgramFixture.Run("Overloads Show"));
            Assert.False(MeterSlots.GetMeterOverload(entry));
            Assert.Equal(LedStatus.Off, globalLed.Led);
        }

        [Fact]
        public void HoldDurationsFromTheSettingsFunctionsChangeTheBallistics()
        {
            _ = ProgramFixture.Instance;
            // These create the settings functions and controls whose ids the two Probes below send
            // hold durations to.
            OracleMeterSettingsFunctions.CreateAssignerFunctions();
            OracleMeterSettingsControls.CreateAssignerControls();
            var peakHold = new Probe(new FunctionId("MeterPeakHoldDuration", AssignerRegularity.Continuous));
            var overloadHold = new Probe(new FunctionId("MeterOverloadHoldDuration", AssignerRegularity.Continuous));
            var cache = NewCache(false);

            (double, bool) PeakAndOverloadAfterDrop(int slot, double holdSeconds)
            {
                // Both holds get the same number of seconds, then the slot drops from 1 to -30 at
                // once.
                peakHold.Send(new RealValueEventArgs(holdSeconds));
                overloadHold.Send(new RealValueEventArgs(holdSeconds));
                cache.UpdateMeter(1, slot, 1, null, null);
                cache.UpdateMeter(1, slot, -30, null, null);
                return (Slot(cache, slot).Peak, Slot(cache, slot).Overload);
            }

            // With no hold, the peak follows the drop to -30 and the overload is gone. With 10
            // seconds, both the peak of 1 and the overload remain, and the global peak hold
            // setting reads 10.
            Assert.Equal((-30.0, false), PeakAndOverloadAfterDrop(0, 0));
            Assert.Equal((1.0, true), PeakAndOverloadAfterDrop(1, 10));
            Assert.Equal(10, MeterSettings.Instance.GlobalPeakHoldDuration);
        }

        [Fact]
        public void MeterTableScaleMapsDbToFillForEachDisplayType()
        {
            // For each display type with labels, the scale minimum fills 0 and one above the
            // maximum fills 1; inverted types swap the two.
            foreach (var type in Enum.GetValues<MeterDisplayType>().Where(t => MeterTableScale.Labels(t) != null))
            {
                var (bottom, top) = MeterTableScale.IsInverted(type) ? (1.0, 0.0) : (0.0, 1.0);
                Assert.Equal(bottom, MeterTableScale.GetMeterFill(MeterTableScale.MinScaleVal(type), type));
                Assert.Equal(top, MeterTableScale.GetMeterFill(MeterTableScale.MaxScaleVal(type) + 1, type));
            }
            // Worked SignalSmall values: -100 is empty, -15 is half and -6 is five sevenths, and
            // GetDb turns 0.5 back into -15. BiDirectional fills +6 and -6 the same.
            Assert.Equal(0.0, MeterTableScale.GetMeterFill(-100, MeterDisplayType.SignalSmall));
            Assert.Equal(5.0 / 7, MeterTableScale.GetMeterFill(-6, MeterDisplayType.SignalSmall), 9);
            Assert.Equal(0.5, MeterTableScale.GetMeterFill(-15, MeterDisplayType.SignalSmall), 9);
            Assert.Equal(1.0, MeterTableScale.GetMeterFill(-24, MeterDisplayType.CompressorSmall));
            Assert.Equal(MeterTableScale.GetMeterFill(6, MeterDisplayType.BiDirectional), MeterTableScale.GetMeterFill(-6, MeterDisplayType.BiDirectional));
            Assert.Equal(-15, MeterTableScale.GetDb(0.5, MeterDisplayType.SignalSmall), 9);

            // Over a control range of 10..110, -6 maps to 10 + 100 × 5/7, and ControlToFunction
            // maps it back.
            var law = new MeterScaleLaw(MeterDisplayType.SignalSmall, 10, 110);
            Assert.Equal(10 + 500.0 / 7, law.FunctionToControl(-6), 9);
            Assert.Equal(-6, law.ControlToFunction(law.FunctionToControl(-6)), 9);
        }
    }
}
