/*
 * Builds each strip's controls on the tile's already-added inputs and outputs: three switches with
 * their LEDs, an encoder with its touch and LED ring, a motor fader with its touch, and a meter.
 * Each control is recorded with the function it works normally and the one it works in test mode.
 * Make has to run after the tile has added enough switches, LEDs, encoders, faders, mono LEDs and
 * meters for the offsets given. It makes the controls first, then registers the matching test
 * functions with TestMode. AssignControls later walks the recorded list to switch every control
 * between its two functions.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DawControlAssigner;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.IO.OutputHandlers;
using PRIRORA.EvratixDisplay.DisplayControls;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// Channel strips side by side. Each strip has three switches with RGB LEDs (Select, Solo,
    /// Cut), an encoder (turn and touch) with a ring of RingLedCount LEDs, a motor fader with
    /// touch, and a meter (the tile's analogue meter for the strip). Normally a strip's controls work the DAW strip functions of the
    /// strip's DAW port; in test mode they work the strip's tile test functions.
    /// </summary>
    public class StripSubTile : EvratixSubTile
    {
        /// <summary>
        /// LEDs per encoder ring; strip s's ring uses mono LEDs m_monoLedOffset + s * 11 onward, so
        /// with offset 0, strip 2 takes LEDs 22 to 32.
        /// </summary>
        public const int RingLedCount = 11;
        public static readonly string[] SwitchNames = { "Select", "Solo", "Cut" };
        private static readonly double[] s_ringBrightnessPercentages = { 0, 33, 66, 100 };

        /// <summary>
        /// The meter's segments (dB), as the DAW meters send them.
        /// </summary>
        public static readonly MeterInfo StripMeterInfo = new MeterInfo
        {
            Name = "Meter",
            Segments = new double[] { -60, -50, -40, -30, -20, -14, -10, -8, -6, -4, -2, 0 }
        };

        private readonly int m_numStrips;
        /// <summary>
        /// Indexes of this sub-tile's first ring LED and first analogue meter among the tile's own;
        /// MonoLedAtIndex and AnalogueMeterAtIndex index the tile's lists directly, so those
        /// entries must already exist.
        /// </summary>
        private readonly int m_monoLedOffset;
        private readonly int m_meterOffset;
        /// <summary>
        /// Filled by MakeControls and read by AssignControls; a null function means the control
        /// gets no function in that mode.
        /// </summary>
        private readonly List<(AssignableControl Control, FunctionId Normal, FunctionId Test)> m_assignments = new List<(AssignableControl, FunctionId, FunctionId)>();

        public StripSubTile(EvratixTile device, int numStrips, int switchOffset, int ledOffset, int encoderOffset, int faderOffset, int monoLedOffset, int meterOffset)
            : base(device, switchOffset, ledOffset, encoderOffset, faderOffset)
        {
            m_numStrips = numStrips;
            m_monoLedOffset = monoLedOffset;
            m_meterOffset = meterOffset;
        }

        public int NumStrips => m_numStrips;
        /// <summary>
        /// One switch and one RGB LED per switch name per strip, so eight strips need 24 of each.
        /// </summary>
        public override int NumSwitches => m_numStrips * SwitchNames.Length;
        public override int NumRgbLeds => m_numStrips * SwitchNames.Length;
        public override int NumEncoders => m_numStrips;
        public override int NumFaders => m_numStrips;
        public int NumMonoLeds => m_numStrips * RingLedCount;

        public int FirstStripRegular(int nucleusXRegular) => GetStripRegular(0, nucleusXRegular);

        /// <summary>
        /// Makes the controls and test functions once the tile has the inputs and outputs.
        /// </summary>
        internal void Make(int nucleusXRegular)
        {
            MakeControls(m_evratixTile, nucleusXRegular);
            MakeTestFunctions(m_evratixTile, nucleusXRegular);
        }

        /// <summary>
        /// The DAW strip the tile's strip works: the tile's regular is its DAW port on the first
        /// layer.
        /// </summary>
        internal static int DawStripRegular(int nucleusXRegular, int stripIndex)
        {
            return DawPortChanMapping.GetRegular(AssignerRegularity.DawPort_Strips, nucleusXRegular, stripIndex);
        }

        internal static FunctionId Daw(string name, int dawRegular) => new FunctionId(name, AssignerRegularity.DawPort_Strips, dawRegular, 0);

        /// <summary>
        /// The name gets a "TileTest." prefix, so Test("Cut", 5) names "TileTest.Cut" at regular 5.
        /// MakeTestFunctions registers its functions under these same names, so the controls find
        /// them.
        /// </summary>
        internal static FunctionId Test(string name, int stripRegular) => new FunctionId("TileTest." + name, AssignerRegularity.StripNucleus, stripRegular, 0);

        /// <summary>
        /// Every control is recorded for assignment, but only AssignerControl instances are added
        /// to the tile. The control is returned with its own type so callers can keep using it, as
        /// the encoder does.
        /// </summary>
        private T Add<T>(T control, FunctionId normal, FunctionId test) where T : AssignableControl
        {
            m_assignments.Add((control, normal, test));
            if (control is AssignerControl assignerControl)
            {
                m_evratixTile.AddControl(assignerControl);
            }
            return control;
        }

        protected override void MakeControls(EvratixTile device, int nucleusXRegular)
        {
            const AssignerRegularity regularity = AssignerRegularity.StripNucleus;
            for (var strip = 0; strip < m_numStrips; strip++)
            {
                var regular = GetStripRegular(strip, nucleusXRegular);
                var dawRegular = DawStripRegular(nucleusXRegular, strip);
                for (var i = 0; i < SwitchNames.Length; i++)
                {
                    var name = SwitchNames[i];
                    // Switches and LEDs are numbered across strips in groups of three. For
                    // example, strip 2's Solo (i = 1) is chain index 7.
                    var index = strip * SwitchNames.Length + i;
                    Add(new SwitchAssignerControl($"Evratix.Strip.{name}", regularity, regular, 0, GetSwitchChain(index)), Daw(name, dawRegular), Test(name, regular));
                    Add(new LedAssignerOutputHandler($"Evratix.Strip.{name}Led", regularity, regular, 0, GetLedChain(index)), Daw(name, dawRegular), Test(name, regular));
                }

                var encoder = Add(new EncoderAssignerControl("Evratix.Strip.Encoder", regularity, regular, 0, GetEncoderDeltaChain(strip)), Daw("ChVPot", dawRegular), Test("Encoder", regular));
                // Kept on the tile so that SetFineAdjust reaches this encoder.
                StoreForTileFineAdjust(encoder);
                // The touch has no normal function, so outside test mode it is assigned
                // NoFunction.
                Add(new SwitchAssignerControl("Evratix.Strip.EncoderTouch", regularity, regular, 0, GetEncoderTouchChain(strip)), null, Test("Encoder.Touch", regular));
                // Takes the strip's 11 ring LEDs from the tile's mono LEDs, in order.
                var ringLeds = Enumerable.Range(m_monoLedOffset + strip * RingLedCount, RingLedCount).Select(i => (ILed)device.MonoLedAtIndex(i)).ToList();
                Add(new DisplayPositionAssignerControl("Evratix.Strip.EncoderRing", regularity, regular, 0, new[] { new LedRingDisplay(ringLeds, s_ringBrightnessPercentages) }),
                    Daw("ChVPot", dawRegular), Test("Encoder", regular));

                Add(new FaderAssignerControl("Evratix.Strip.Fader", regularity, regular, 0, GetFaderControllerChain(strip)), Daw("Fader", dawRegular), Test("Fader", regular));
                // The fader's touch drives the same test function as the fader.
                Add(new SwitchAssignerControl("Evratix.Strip.FaderTouch", regularity, regular, 0, GetFaderTouchChain(strip)), null, Test("Fader", regular));
                // The test function name comes from the meter info's Name, giving
                // "TileTest.Fader.Meter".
                Add(new SignalMeterAssignerControl("Evratix.Strip.Meter", regularity, regular, 0, StripMeterInfo, device.AnalogueMeterAtIndex(m_meterOffset + strip)),
                    Daw("Meter", dawRegular), Test("Fader." + StripMeterInfo.Name, regular));
            }
        }

        protected override void MakeTestFunctions(EvratixTile device, int nucleusXRegular)
        {
            const AssignerRegularity regularity = AssignerRegularity.StripNucleus;
            for (var strip = 0; strip < m_numStrips; strip++)
            {
                var regular = GetStripRegular(strip, nucleusXRegular);
                foreach (var name in SwitchNames)
                {
                    // One push switch test function per switch name, matching the names the switch
                    // and LED controls use.
                    TestMode.Instance.AddFunction(new TestPushSwitchFunction(Test(name, regular).Name, regularity, regular, 0));
                }
                // The encoder test function senses touch, which matches the separate EncoderTouch
                // control, and has no switch.
                TestMode.Instance.AddFunction(new TestEncoderAndFlagFunction(Test("Encoder", regular).Name, regularity, regular, 0, hasTouchSense: true, hasSwitch: false));
                // The fader's test function carries the strip meter's segments.
                TestMode.Instance.AddFunction(new TestFaderAndMetersFunction(Test("Fader", regular).Name, regularity, regular, 0, new TestModeMeterCollection(StripMeterInfo)));
            }
        }

        /// <summary>
        /// Assigns each control to its test function in test mode, else to its normal function
        /// (or to no function where it has none).
        /// </summary>
        public void AssignControls(bool testMode)
        {
            foreach (var (control, normal, test) in m_assignments)
            {
                var functionId = testMode ? test : normal;
                if (functionId == null)
                {
                    // A control with no function for this mode is assigned by reference to
                    // NoFunction, not by id.
                    Assigner.TheAssigner.Assign(control, Assigner.TheAssigner.NoFunction);
                }
                else
                {
                    Assigner.TheAssigner.AssignById(control, functionId);
                }
            }
        }
    }
}
