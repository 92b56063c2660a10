/*
 * Tests LawBuilder.MakeMeALaw, which picks a law from a real prepare event and maps between
 * control travel and function value in both directions. Real builds that prepare from a travel
 * range, a display kind and an inversion flag. Only the control span changes from case to case,
 * plus a trailing false for the fader.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Laws;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class LawTests
    {
        private static RealPrepareEventArgs Real(double min, double max, DisplayAs displayAs = DisplayAs.Real, bool inverted = false) =>
            new RealPrepareEventArgs { TravelMin = min, TravelMax = max, DisplayAs = displayAs, TravelInverted = inverted };

        [Fact]
        public void LawsMapControlToFunctionAndBack()
        {
            var linear = LawBuilder.MakeMeALaw(Real(0, 100), 1, 0, 0.25);
            var inverted = LawBuilder.MakeMeALaw(Real(0, 100, inverted: true), 10, 0, 0.25);
            var fader = LawBuilder.MakeMeALaw(Real(-10000, 10, DisplayAs.SetRealParameterValues), 1000, 0, 0.25);
            var faderAsLine = LawBuilder.MakeMeALaw(Real(-10000, 10, DisplayAs.SetRealParameterValues), 1000, 0, 0.25, false);
            var rate = LawBuilder.MakeMeALaw(Real(0, 100, DisplayAs.SpacemapRate), 300, 0, 0.25);
            var spread = LawBuilder.MakeMeALaw(Real(0, 99, DisplayAs.SpacemapSpread), 100, 0, 0.25);

            // With a span of 1 over 0..100, 25 maps to 0.25, 0.5 maps back to 50, and 150 clamps
            // to 1.
            Assert.Equal((0.25, 50.0, 1.0), (linear.FunctionToControl(25), linear.ControlToFunction(0.5), linear.FunctionToControl(150)));
            // Inverted over a span of 10, 25 is a quarter of the travel, giving 10 × (1 − 0.25) =
            // 7.5; control 0 gives the top, 100.
            Assert.Equal((7.5, 100.0), (inverted.FunctionToControl(25), inverted.ControlToFunction(0)));
            // SetRealParameterValues over -10000..10 gets StandardFaderGainLaw. Its ends meet the
            // travel ends, and 0 makes the round trip to within nine decimal places.
            Assert.IsType<StandardFaderGainLaw>(fader);
            Assert.Equal((-10000.0, 10.0), (fader.ControlToFunction(0), fader.ControlToFunction(1000)));
            Assert.Equal(0, fader.ControlToFunction(fader.FunctionToControl(0)), 9);
            Assert.Equal(0, fader.FunctionToControl(-10000));
            // The trailing false makes the same fader prepare give a LinearLaw instead.
            Assert.IsType<LinearLaw>(faderAsLine);
            // For rate, 50 maps to 150 on a span of 300, but control 100 gives 45, not a third of
            // 100, so this law is not a straight line.
            Assert.Equal((150.0, 45.0), (rate.FunctionToControl(50), rate.ControlToFunction(100)));
            Assert.Equal(50, spread.FunctionToControl(spread.ControlToFunction(50)), 9);
            // UseMe accepts another SpacemapRate prepare even with a different range.
            Assert.True(rate.UseMe(Real(0, 1, DisplayAs.SpacemapRate)));
            // A plain PrepareEventArgs, not a real one, yields no law.
            Assert.Null(LawBuilder.MakeMeALaw(new PrepareEventArgs(), 1, 0, 0.25));
        }
    }
}
