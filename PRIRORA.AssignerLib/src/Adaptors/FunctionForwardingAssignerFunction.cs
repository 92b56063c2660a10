/*
 * Presents one function whose input, displays and prepare data are switched between several target
 * functions. The target is chosen by the value a selector function displays. The constructor
 * assigns one listener control to each target and one control to the selector. When the selector
 * displays a new value, a caller-supplied delegate turns it into an index that picks a listener
 * control. Input goes only to the selected target, and only that target's display values and
 * prepare data reach this function. Prepare data from every target is cached under a lock, so a
 * newly selected target's data can be applied at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
    internal static class FunctionForwardingAssignerFunctionTrace
    {
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource("FunctionForwardingAssignerFunction", SourceLevels.Warning);
    }

    public partial class FunctionForwardingAssignerFunction<TSelectionValueEventArgs> : AssignerFunction
        where TSelectionValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Maps a selector display value to a position in switchedFunctionsIds; a result outside 0
        /// to count-1 selects nothing.
        /// </summary>
        public delegate int ValueEventArgsToIndex(TSelectionValueEventArgs args);

        /// <summary>
        /// Used as prepare data until a selected target supplies its own; it marks both input and
        /// output invalid.
        /// </summary>
        private static readonly PrepareEventArgs s_defaultPrepareData = new PrepareEventArgs
        {
            InputValid = InputValidity.Invalid,
            OutputValid = OutputValidity.Invalid
        };


        private readonly EventAssignerControl[] m_listenerControls;
        /// <summary>
        /// Null while no valid index is selected; in that state Input is dropped and listener
        /// displays are ignored.
        /// </summary>
        private EventAssignerControl m_selectedListenerControl;
        private readonly ValueEventArgsToIndex m_valueEventArgsToIndex;
        /// <summary>
        /// Last prepare data reported by each listener control, keyed by that control; guarded by
        /// m_dataLock.
        /// </summary>
        private readonly Dictionary<EventAssignerControl, PrepareEventArgs> m_listenerControlPrepareData = new Dictionary<EventAssignerControl, PrepareEventArgs>();
        private readonly object m_dataLock = new object();

        #region Constructors

        public FunctionForwardingAssignerFunction(FunctionId functionId,
            FunctionId selectorFunctionId, ValueEventArgsToIndex valueEventArgsToIndex,
            IReadOnlyCollection<FunctionId> switchedFunctionsIds)
            : base(functionId, s_defaultPrepareData.DisplayAs, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Unknown, LedColourType.NoColour, true)
        {
            m_valueEventArgsToIndex = valueEventArgsToIndex;
            var assigner = Assigner.TheAssigner;

            // Find the selector
            var selectorFn = assigner.FindFunction(selectorFunctionId);
            if (selectorFn == null)
            {
                throw new ArgumentException("Specified selector AssignerFunction can't be found",
                    "selectorFunctionId");
            }

            // A selector that has displayed nothing yet is accepted, but one whose last value is
            // some other ValueEventArgs type is rejected, because the delegate could not take it.
            if (!(selectorFn.LastDisplayedValue is TSelectionValueEventArgs) &&
                (selectorFn.LastDisplayedValue != null))
            {
                throw new ArgumentException("Type of ValueEventArgs does not match generic argument",
                    "selectorFunctionId");
            }

            // Build list of listener controls
            m_listenerControls =
                switchedFunctionsIds.Select(assignerFunctionId =>
                        (EventAssignerControl)new AutoEventAssignerControl(functionId.Name + ".FunctionForwardingControl",
                            AssignerRegularity.Special, 0, 0))
                    .ToArray();

            // Both sequences come from the same collection, so Zip pairs each control with its own
            // target.
            foreach (var tup in m_listenerControls.Zip(switchedFunctionsIds,
                    (control, function) => new {control, function}))
            {
                tup.control.PrepareChanged += ListenerControl_PrepareChanged;
                tup.control.DisplayChanged += ListenerControl_DisplayChanged;

                assigner.AssignById(tup.control, tup.function);
            }

            // Set up the selector controls
            var sctrl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Special, 0, 0);
            sctrl.PrepareChanged += SelectorControl_PrepareChanged;
            sctrl.DisplayChanged += SelectorControl_DisplayChanged;

            // The selector is assigned last, so any display it raises during assignment finds the
            // listener controls and handlers already in place.
            assigner.Assign(sctrl, selectorFn);
        }

        public FunctionForwardingAssignerFunction(
            string functionName, AssignerRegularity functionRegularity, int functionRegular,
            int functionIndex, FunctionId selectorFunctionId, ValueEventArgsToIndex valueEventArgsToIndex,
            IReadOnlyCollection<FunctionId> switchedFunctionsIds)
            : this( new FunctionId( functionName, functionRegularity, functionRegular, functionIndex ), 
                selectorFunctionId, valueEventArgsToIndex, switchedFunctionsIds )
        {
        }

        /// <summary>
        /// Builds the FunctionId from its parts and passes the location arguments on to the
        /// overload that takes them.
        /// </summary>
        public FunctionForwardingAssignerFunction(
            string functionName, AssignerRegularity functionRegularity, int functionRegular,
            int functionIndex, FunctionId selectorFunctionId,
            AssignerFunctionLocation selectorFunctionLocation, ValueEventArgsToIndex valueEventArgsToIndex,
            AssignerFunctionLocation switchedFunctionsLocation, params FunctionId[] switchedFunctionsIds)
            : this(new FunctionId(functionName, functionRegularity, functionRegular, functionIndex), selectorFunctionId, selectorFunctionLocation, valueEventArgsToIndex, switchedFunctionsLocation, switchedFunctionsIds)
        { }

        #endregion

        private void ForceSpecifiedPrepareData(PrepareEventArgs e)
        {
            // Pass the specified values through to the displays as the new prepare values to give
            // to outside Controls and Functions.
            PrepareData = (PrepareEventArgs) e.Clone();
            PrepareAllControls( PrepareDisplayAction.DontCallDisplay );
        }

        protected override void CollatePrepareData()
        {
            // Until a target supplies prepare data, the shared default with invalid input and
            // output is used.
            if (PrepareData == null)
            {
                PrepareData = s_defaultPrepareData;
            }
        }

        private void SelectorControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            // No-op; Keep the values for the display.
        }

        private void SelectorControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            var eCast = e as TSelectionValueEventArgs;
            PriroraAssert.Assert(eCast != null, "FunctionForwardingAssignerFunction.SelectorControl_DisplayChanged: e must be non-null and of type TSelectionValueEventArgs.");
            var index = m_valueEventArgsToIndex(eCast);
            // Example: with three targets, index 2 picks the third control, while 3 or -1 clears
            // the selection.
            m_selectedListenerControl = ((index >= 0) && (index < m_listenerControls.Length))
                ? m_listenerControls[index]
                : null;
            // Read into a local so that the checks and calls below all use the same control, even
            // if another selector display changes the field.
            var selectedControl = m_selectedListenerControl;
            if (selectedControl != null)
            {
                PrepareEventArgs controlPrepareData = null;
                lock (m_dataLock)
                {
                    m_listenerControlPrepareData.TryGetValue(selectedControl, out controlPrepareData);
                }
                // A target that has not reported prepare data yet leaves this function's current
                // prepare data in place.
                if (controlPrepareData != null)
                {
                    ForceSpecifiedPrepareData(controlPrepareData);
                }
                // Asks the newly selected control to refresh; any DisplayChanged this raises now
                // passes the check in ListenerControl_DisplayChanged.
                selectedControl.RefreshDisplay();
            }
            else
            {
                // The event is traced as an error in development mode and as information
                // otherwise; the selection stays cleared.
                FunctionForwardingAssignerFunctionTrace.Trace.TraceEvent(ProcessUtil.IsInDevelopmentMode ? TraceEventType.Error : TraceEventType.Information,
                    $"SelectorControl for {Id} yielded invalid Control index {index}");
            }
        }



        private void ListenerControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            var control = sender as EventAssignerControl;
            if (control != null)
            {
                lock (m_dataLock)
                {
                    // Prepare data is cached for every target, selected or not, so it can be
                    // applied when that target is selected later.
                    m_listenerControlPrepareData[control] = e;
                }
                if (m_selectedListenerControl == control)
                {
                    ForceSpecifiedPrepareData(e);
                }
            }
        }

        private void ListenerControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // Display values from targets that are not selected are dropped.
            if (m_selectedListenerControl == (sender as EventAssignerControl))
            {
                SendToDisplays(e);
            }
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Read once into a local; with no selection, the input is dropped.
            var control = m_selectedListenerControl;
            control?.Send(e);
        }
    }
}
