/*
 * Drives a strip's test-mode display from five assigner controls. Their prepare and display events
 * write into pending update info, and DoDisplayUpdate later turns that info into drawn boxes and
 * bars. The encoder and fader controls also take a law from their prepare arguments and pass it
 * with each incoming value. A null update field means no change, so bar values and colours are
 * merged with latest values kept between updates before redrawing. Nothing is drawn unless test
 * mode is active.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.DeviceManagement;
using PRIRORA.EvratixDisplay;
using PRIRORA.UtilsLib;
using System.Diagnostics;
using PRIRORA.Severity;
using System.Security.Principal;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Laws;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public class NucleusXStripDisplay : QuanoViaControl<NucleusXStripDisplayUpdateInfo, NucleusXStripDisplayLatestValues>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NucleusXStripDisplay", SourceLevels.Warning);

        /// <summary>
        /// Replaced through a ref by the fader's PrepareChanged handler and read by its
        /// DisplayChanged handler.
        /// </summary>
        private ILaw m_faderLaw;

        /// <summary>
        /// Same pattern as the fader law, for the right encoder.
        /// </summary>
        private ILaw m_rightEncoderLaw;

        /// <summary>
        /// Same pattern as the fader law, for the strip encoder.
        /// </summary>
        private ILaw m_stripEncoderLaw;

        public NucleusXStripDisplay(PriroraDevice device, int stripRegular, QuanoVia quanoVia)
            : base(device, quanoVia, "Evratix.DisplayTile.Strip.Display", AssignerRegularity.KnobBoard, stripRegular)
        {
            PriroraAssert.Assert(device != null, $"NucleusXStripDisplay was provided with an invalid PriroraDevice");

            s_trace.TraceEvent(TraceEventType.Information, $"Creating NucleusXStripDisplay {stripRegular}");

            // All five controls share the KnobBoard regularity, this strip's regular and index 0,
            // and differ only by name.
            var testStripEncoder = new EventAssignerControl("Evratix.DisplayTile.Strip.Display.Test.Encoder", AssignerRegularity.KnobBoard, stripRegular, 0);
            // Passing CurrentInfo and UpdateInfo fields by ref lets the shared helper write both
            // the current state and the pending change in one call.
            testStripEncoder.PrepareChanged += (sender, e) => UpdateLedColourTypeFromPrepareArgs(sender, e, ref CurrentInfo.m_testStripEncoderColour, ref UpdateInfo.m_testStripEncoderColour);
            // Both handlers run on each PrepareChanged in subscription order, so the colour is
            // handled before the law is replaced.
            testStripEncoder.PrepareChanged += (_, e) => UpdateLawFromPrepareArgs(e, ref m_stripEncoderLaw);
            testStripEncoder.DisplayChanged += (_, e) => UpdateControlValueFromRealArgs("Test encoder", e, m_stripEncoderLaw, DefaultInfo.m_testStripEncoderValue, ref CurrentInfo.m_testStripEncoderValue, ref UpdateInfo.m_testStripEncoderValue);
            device.AddControl(testStripEncoder);

            var testRightEncoder = new EventAssignerControl("Evratix.DisplayTile.Strip.Display.Test.RightEncoder", AssignerRegularity.KnobBoard, stripRegular, 0);
            testRightEncoder.PrepareChanged += (sender, e) => UpdateLedColourTypeFromPrepareArgs(sender, e, ref CurrentInfo.m_testRightEncoderColour, ref UpdateInfo.m_testRightEncoderColour);
            testRightEncoder.PrepareChanged += (_, e) => UpdateLawFromPrepareArgs(e, ref m_rightEncoderLaw);
            testRightEncoder.DisplayChanged += (_, e) => UpdateControlValueFromRealArgs("Test right encoder", e, m_rightEncoderLaw, DefaultInfo.m_testRightEncoderValue, ref CurrentInfo.m_testRightEncoderValue, ref UpdateInfo.m_testRightEncoderValue);
            device.AddControl(testRightEncoder);

            var testFader = new EventAssignerControl("Evratix.DisplayTile.Strip.Display.Test.Fader", AssignerRegularity.KnobBoard, stripRegular, 0);
            testFader.PrepareChanged += (sender, e) => UpdateLedColourTypeFromPrepareArgs(sender, e, ref CurrentInfo.m_testStripFaderColour, ref UpdateInfo.m_testStripFaderColour);
            testFader.PrepareChanged += (_, e) => UpdateLawFromPrepareArgs(e, ref m_faderLaw);
            testFader.DisplayChanged += (_, e) => UpdateControlValueFromRealArgs("Test fader", e, m_faderLaw, DefaultInfo.m_testStripFaderValue, ref CurrentInfo.m_testStripFaderValue, ref UpdateInfo.m_testStripFaderValue);
            device.AddControl(testFader);

            // Footswitches only show a colour, so they subscribe to DisplayChanged alone and take
            // LED arguments rather than a value with a law.
            var testFootSwitchA = new EventAssignerControl("Evratix.DisplayTile.Strip.Display.Test.FootSwitchA", AssignerRegularity.KnobBoard, stripRegular, 0);
            testFootSwitchA.DisplayChanged += (_, e) => UpdateLedColourTypeFromLedArgs("Test footswitch A", e, DefaultInfo.m_testFootSwitchA, ref CurrentInfo.m_testFootSwitchA, ref UpdateInfo.m_testFootSwitchA);
            device.AddControl(testFootSwitchA);

            var testFootSwitchB = new EventAssignerControl("Evratix.DisplayTile.Strip.Display.Test.FootSwitchB", AssignerRegularity.KnobBoard, stripRegular, 0);
            testFootSwitchB.DisplayChanged += (_, e) => UpdateLedColourTypeFromLedArgs("Test footswitch B", e, DefaultInfo.m_testFootSwitchB, ref CurrentInfo.m_testFootSwitchB, ref UpdateInfo.m_testFootSwitchB);
            device.AddControl(testFootSwitchB);
        }

        /// <summary>
        /// Called with the pending changes and with the values kept between calls. It writes back
        /// into latestValues so that later calls can fill in null fields.
        /// </summary>
        protected override void DoDisplayUpdate(NucleusXStripDisplayUpdateInfo updateInfo, NucleusXStripDisplayLatestValues latestValues)
        {
            // Test mode gates every drawing step below; outside it, the update info is not drawn
            // at all.
            if (latestValues.TestModeActive)
            {
                LedColourType testBorderColour;
                byte testStripHeight;
                byte testStripWidth;

                // A null border colour means no change, so the border is not redrawn.
                if (updateInfo.m_testBorderColour is {} ubc)
                {
                    testBorderColour = ubc;
                    // The border spans the whole drawing area, with its size cast to byte for
                    // DrawBox.
                    testStripHeight = (byte)m_quanoVia.Height;
                    testStripWidth = (byte)m_quanoVia.Width;

                    // Four one-pixel boxes form the frame. For example, a width of 128 puts the
                    // right edge at x 127, and a height of 160 puts the bottom edge at y 159.
                    m_quanoVia.DrawBox(0, 0, testStripWidth, 1, testBorderColour, "testBorderTop");
                    m_quanoVia.DrawBox(0, 0, 1, testStripHeight, testBorderColour, "testBorderLeft");
                    m_quanoVia.DrawBox(0, (byte)(testStripHeight - 1), testStripWidth, 1, testBorderColour, "testBorderBottom");
                    m_quanoVia.DrawBox((byte)(testStripWidth - 1), 0, 1, testStripHeight, testBorderColour, "testBorderRight");
                }

                // Each footswitch fills one half of the row just inside the top border, 19 pixels
                // tall from y 1. A covers x 1 to 63 and B covers x 64 to 126.
                if (updateInfo.m_testFootSwitchA is { } u1)
                {
                    m_quanoVia.DrawBox(1, 1, 63, 19, u1, "testFootSwitchA");
                }

                if (updateInfo.m_testFootSwitchB is { } u2)
                {
                    m_quanoVia.DrawBox(64, 1, 63, 19, u2, "testFootSwitchB");
                }

                // Either a new value or a new colour triggers a redraw. The missing half comes
                // from latestValues, which are updated first so that the next partial update has
                // them.
                if (updateInfo.m_testStripEncoderValue.HasValue || updateInfo.m_testStripEncoderColour.HasValue)
                {
                    // For example, a colour-only update keeps the previous value, say 0.5, and
                    // draws it in the new colour.
                    latestValues.TestStripEncoderValue = updateInfo.m_testStripEncoderValue ?? latestValues.TestStripEncoderValue;
                    latestValues.TestStripEncoderColour = updateInfo.m_testStripEncoderColour ?? latestValues.TestStripEncoderColour;

                    DrawHorizontalBar(
                        1, 
                        20, 
                        95, 
                        32, 
                        latestValues.TestStripEncoderValue, 
                        latestValues.TestStripEncoderColour,
                        "testStripEncoder"
                    );
                }

                if (updateInfo.m_testRightEncoderValue.HasValue || updateInfo.m_testRightEncoderColour.HasValue)
                {
                    latestValues.TestRightEncoderValue = updateInfo.m_testRightEncoderValue ?? latestValues.TestRightEncoderValue;
                    latestValues.TestRightEncoderColour = updateInfo.m_testRightEncoderColour ?? latestValues.TestRightEncoderColour;

                    DrawVerticalBar(96, 20, 31, 139, latestValues.TestRightEncoderValue, latestValues.TestRightEncoderColour, "testRightEncoder");
                }

                if (updateInfo.m_testStripFaderValue.HasValue || updateInfo.m_testStripFaderColour.HasValue)
                {
                    latestValues.TestStripFaderValue = updateInfo.m_testStripFaderValue ?? latestValues.TestStripFaderValue;
                    latestValues.TestStripFaderColour = updateInfo.m_testStripFaderColour ?? latestValues.TestStripFaderColour;

                    // draws a box above the fader to indicate how high it currently is
                    m_quanoVia.DrawBox(1, 52, 23, 107, latestValues.TestStripFaderColour, "faderFullHeightBox");
                    // The box from the line above covers x 1 to 23 and y 52 to 158; the value bar
                    // is drawn after it.
                    DrawVerticalBar(24, 52, 72, 107, latestValues.TestStripFaderValue, latestValues.TestStripFaderColour, "faderValue");
                }

            }

            return;
        }
    }
}
