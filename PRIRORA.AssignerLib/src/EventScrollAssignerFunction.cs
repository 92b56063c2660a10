/*
 * Splits input into scroll and touch events, each raised on its own event. Any other input type is
 * logged as a warning. The optional legends are added once at construction. CollatePrepareData
 * makes sure the prepare data is a ScrollPrepareEventArgs before the base class fills it.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    public class EventScrollAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// One trace source is shared by all instances, logging at Information level and above, so
        /// the warning below is recorded.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(EventScrollAssignerFunction), SourceLevels.Information);

        public event EventHandler<ScrollValueEventArgs> Scrolled;
        public event EventHandler<TouchValueEventArgs> TouchReceived;

        public EventScrollAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            DisplayAs displayAs, string[] legends, ValueEventArgs initialValue = null,
            InputValidity inputValid = InputValidity.Valid, OutputValidity outputValid = OutputValidity.Valid,
            DisplayUnits displayUnits = DisplayUnits.None, LedColourType baseColour = LedColourType.Green)
            : this(new FunctionId(name, regularity, regular, index), displayAs, legends, initialValue, inputValid, 
                  outputValid, displayUnits, baseColour)
        {
        }
        public EventScrollAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends,
            ValueEventArgs initialValue = null, InputValidity inputValid = InputValidity.Valid,
            OutputValidity outputValid = OutputValidity.Valid, DisplayUnits displayUnits = DisplayUnits.None,
            LedColourType baseColour = LedColourType.Green) : 
            base(functionId, displayAs, initialValue, inputValid, outputValid, displayUnits, baseColour, true)
        {
            // Null legends are skipped, leaving the function without legends.
            if (legends != null)
            {
                AddLegends(legends);
            }
        }

        protected override internal void Input(ValueEventArgs e)
        {
            // ScrollValueEventArgs is tested first, so an args object matching both types raises
            // only Scrolled.
            if (e is ScrollValueEventArgs scrollArgs)
            {
                // With no subscribers, the scroll input is dropped.
                Scrolled?.Invoke(this, scrollArgs);
            }
            else if (e is TouchValueEventArgs touchArgs)
            {
                TouchReceived?.Invoke(this, touchArgs);
            }
            else
            {
                // The null-conditional call lets a null input produce a warning with an empty type
                // name instead of throwing.
                s_trace.TraceEvent(TraceEventType.Warning, 0, 
                    $"Input: Function \"{Id}\" expected ScrollValueEventArgs but got {e?.GetType()}");
            }
        }

        protected override void CollatePrepareData()
        {
            // Replaces PrepareData when it is null or of any other type. An existing
            // ScrollPrepareEventArgs, including a subclass, is kept.
            if (!(PrepareData is ScrollPrepareEventArgs scrollArgs))
            {
                scrollArgs = new ScrollPrepareEventArgs();
                PrepareData = scrollArgs;
            }
            
            // The base class fills the remaining prepare fields into whichever object ended up in
            // PrepareData.
            base.CollatePrepareData();
        }
    }
}
