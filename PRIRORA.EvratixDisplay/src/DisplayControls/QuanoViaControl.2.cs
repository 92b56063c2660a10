using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public abstract class QuanoViaControl
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("QuanoViaControl", SourceLevels.Warning);

        /// <summary>
        /// A routine that updates the Display.
        /// </summary>
        protected abstract void Update();

        /// <summary>
        /// Flag that must be set to true to make the control operate in TestMode.
        /// </summary>
        protected bool TestModeActiveOutputValid { get; set; }

        /// <summary>
        /// The display that is being controlled.
        /// </summary>
        protected QuanoVia m_quanoVia { get; }

        /// <summary>
        /// General control. Just sets the display. A display capable
        /// of controlling and drawing comes later. Hence the abstract update routine.
        /// </summary>
        /// <param name="quanoVia"></param>
        protected QuanoViaControl(QuanoVia quanoVia)
        {
            this.m_quanoVia = quanoVia;
        }

        /// <summary>
        /// Draw a box one colour above the given fraction, then draw a box
        /// of specified display colour lit up to the given fraction from the
        /// bottom of the given height.<p/>
        /// If the fraction lit is not exactly representable by the display height,
        /// then the drawn portion is shortened. So for example of the height is
        /// represented by 2 LEDs, and the fraction is 0.75 then the lit
        /// number of LEDs is rounded down to one.
        /// </summary>
        /// <param name="x">See DrawBox</param>
        /// <param name="y">See DrawBox</param>
        /// <param name="width">See DrawBox</param>
        /// <param name="height">See DrawBox</param>
        /// <param name="fractionLit">See DrawBox</param>
        /// <param name="displayColour">The lit colour of the fraction</param>
        /// <param name="msgIdString">See DrawBox</param>
        protected void DrawVerticalBar(
            byte x, byte y,
            byte width, byte height, double fractionLit,
            LedColourType displayColour,
            string msgIdString)
        {
            // The cast truncates toward zero, so a partly covered LED stays unlit: height 2 and
            // fraction 0.75 gives 1.5, drawn as 1 lit LED. A fraction above 1 can make this exceed
            // height.
            byte displayedHeight = (byte)(fractionLit * height);
            // If displayedHeight exceeds height the byte subtraction wraps, e.g. 3 - 4 gives 255,
            // and a tall padding box is drawn.
            byte paddingHeight = (byte)(height - displayedHeight);
            // Zero-sized boxes are skipped, so a full bar draws only the lit box and an empty bar
            // only the padding.
            if (paddingHeight > 0)
            {
                m_quanoVia.DrawBox(
                                     x, y,
                                     width, paddingHeight,
                                     LedColourType.UnLit,
                                     msgIdString + "padding");
            }
            if (displayedHeight > 0)
            {
                // The lit part sits below the padding, so the bar fills from the bottom;
                // Convert.ToByte throws OverflowException if y + paddingHeight exceeds 255.
                m_quanoVia.DrawBox(
                                     x, Convert.ToByte(y + paddingHeight),
                                     width, displayedHeight,
                                     displayColour,
                                     msgIdString);
            }
        }

        /// <summary>
        /// Draw a box of specified display colour lit up to the given fraction from the
        /// left of the given width, then draw a box one colour above the fraction.
        /// </summary>
        /// <param name="x">See DrawBox</param>
        /// <param name="y">See DrawBox</param>
        /// <param name="width">See DrawBox</param>
        /// <param name="height">See DrawBox</param>
        /// <param name="fractionLit">See DrawBox</param>
        /// <param name="displayColour">The lit colour of the fraction</param>
        /// <param name="msgIdString">See DrawBox</param>
        protected void DrawHorizontalBar(
            byte x, byte y,
            byte width, byte height, double fractionLit,
            LedColourType displayColour,
            string msgIdString)
        {
            // Truncates like the vertical bar: width 5 and fraction 0.5 gives 2.5, drawn as 2 lit
            // LEDs and 3 unlit.
            byte displayedWidth = (byte)(fractionLit * width);
            byte paddingWidth = (byte)(width - displayedWidth);
            // The lit part is drawn first from x, so the bar fills from the left, the reverse of
            // the vertical order.
            if (displayedWidth > 0)
            {
                m_quanoVia.DrawBox(
                                     x, y,
                                     displayedWidth, height,
                                     displayColour,
                                     msgIdString);
            }

            if (paddingWidth > 0)
            {
                // Padding starts right after the lit part; Convert.ToByte throws OverflowException
                // if x + displayedWidth exceeds 255.
                m_quanoVia.DrawBox(
                                     Convert.ToByte(x + displayedWidth), y,
                                     paddingWidth, height,
                                     LedColourType.UnLit,
                                     msgIdString + "padding");
            }
        }

        /// <summary>
        /// Gets the LED colour from the event, logs the args and sets
        /// the value, then calls Update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="ledColourValue"></param>
        protected void UpdateLedColourTypeFromPrepareArgs( object sender, PrepareEventArgs e, ref LedColourType ledColourValue)
        {
            // Takes BaseColour from the prepare args, unlike the LED handler, which takes
            // MainColour.
            ledColourValue = e.BaseColour;
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateLedColourTypeFromLedArgs got '{ledColourValue}' from {sender}.");
            Update();
        }

        /// <summary>
        /// Replaces the caller's law with one built from the prepare args, then redraws so the new
        /// scaling shows at once.
        /// </summary>
        protected void UpdateLawFromPrepareArgs(PrepareEventArgs e, ref ILaw law)
        {
            law = LawBuilder.MakeMeALaw(e,1,0,0.25,false,null,null);
            Update();
        }

        /// <summary>
        /// Gets the LED colour from the event, logs the args and sets
        /// the value, then calls Update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="ledColourValue"></param>
        protected void UpdateLedColourTypeFromLedArgs(object sender, ValueEventArgs e, ref LedColourType ledColourValue)
        {
            // Any other ValueEventArgs subtype gives null here and is logged and ignored, leaving
            // the colour unchanged and skipping Update.
            var ledEventArgs = e as LedValueEventArgs;
            if (ledEventArgs == null)
            {
                // Most likely cause is a subscription miss-match. This routine should
                // have been subscribed only when valid LED values could be sent.
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateLedColourTypeFromLedArgs Received unexpected args {e} from {sender}. Expected led args");
                // Returning before Update keeps the display showing the last valid colour.
                return;
            }
            ledColourValue = ledEventArgs.MainColour;
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"UpdateLedColourTypeFromLedArgs got '{ledColourValue}'.");
            Update();
        }

        /// <summary>
        /// Gets real control value from the event args. Logs the arg value, sets 
        /// the value and calls Update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="law">Used to impose a scale on the control value.</param>
        /// <param name="realControlValue"></param>
        protected void UpdateControlValueFromRealArgs(object sender, ValueEventArgs e, ILaw law,  ref double realControlValue)
        {
            // Filters messages to this control
            var sstsLevelArgs = e as RealValueEventArgs;
            // A non-real event leaves realControlValue untouched and triggers no redraw.
            if (sstsLevelArgs == null)
            {
                // Most likely cause is a subscription miss-match. This routine should
                // have been subscribed only when valid real values could be sent.
                s_trace.TraceEvent(TraceEventType.Warning, 0, $"UpdateControlValueFromRealArgs received unexpected args {e} from {sender}. Expected real args");
                return;
            }
            // The raw value is mapped through the law before storing, so the stored value is in
            // control scale, not the event's own scale.
            realControlValue = law.FunctionToControl(sstsLevelArgs.RealValue);
            Update();
        }
    }
}
