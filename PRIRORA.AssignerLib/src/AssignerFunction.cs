using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Applications using libAssigner should extend <see cref="AssignerFunction"/> to produce their own Function types for their assignable functions.
    /// Each Function object must contain a (probably unique) <see cref="string"/> Name, <see cref="AssignerRegularity"/>, a regular <see langword="int"/>
    /// to indicate how many to make of each instance, and a unique index for each instance. It must also contain an initial display value of.
    /// an appropriate EventArgs to display when a control is assigned or a new assignment is made.
    /// </summary>
    public abstract class AssignerFunction : AssignableFunction
    {
        /// <summary>
        /// Validity used when a derived class passes no explicit value.
        /// </summary>
        protected const InputValidity DefaultInputValidity = InputValidity.Valid;
        protected const OutputValidity DefaultOutputValidity = OutputValidity.Valid;

        protected InputValidity InputValid => m_inputValid;
        protected OutputValidity OutputValid => m_outputValid;
        protected LedColourType BaseColour => m_baseColour;

        private readonly DisplayAs m_displayAs;
        private InputValidity m_inputValid;
        private OutputValidity m_outputValid;
        private DisplayUnits m_displayUnits;
        private LedColourType m_baseColour;
        private IReadOnlyList<string> m_legends;
        /// <summary>
        /// Ids of surfaces currently touching this function; null when none, guarded by
        /// s_touchLock.
        /// </summary>
        private HashSet<short> m_touched;

        // A lock for touch events, as 'Activity' on one surface may make us produce 'Reset' events on other surfaces. 
        private static readonly object s_touchLock = new object();

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AssignerFunction");

        protected AssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs,
                                   ValueEventArgs initialValue = null, InputValidity inputValid = InputValidity.Valid, OutputValidity outputValid = OutputValidity.Valid,
                                   DisplayUnits displayUnits = DisplayUnits.None, LedColourType baseColour = LedColourType.Off, bool addFunction = true)
            : this(new FunctionId(name, regularity, regular, index), displayAs, initialValue, inputValid, outputValid, displayUnits, baseColour, addFunction)
        {
        }
        protected AssignerFunction(FunctionId functionId, DisplayAs displayAs, ValueEventArgs initialValue = null, 
                                   InputValidity inputValid = InputValidity.Valid, OutputValidity outputValid = OutputValidity.Valid,
                                   DisplayUnits displayUnits = DisplayUnits.None, LedColourType baseColour = LedColourType.Off, bool addFunction = true)
            : base(functionId, initialValue)
        {
            m_displayAs = displayAs;
            m_inputValid = inputValid;
            m_outputValid = outputValid;
            m_displayUnits = displayUnits;
            m_baseColour = baseColour;
            // Registration happens before the derived constructor body has run, so the registry
            // can see a partly built object.
            if (addFunction)
                ((IAssignerInternals)Assigner.TheAssigner).RegisterFunction(this);
        }

        /// <summary>
        /// Show detail about this function object, prepending prearmble to each line written to the console.
        /// The base class Show function calls <see cref="ShowAssignableFunction"/>(preamble), so derived classes
        /// should always call base.Show first.
        /// </summary>
        /// <param name="preamble"></param>
        public override void Show(string preamble)
        {
            base.Show(preamble);
            System.Console.WriteLine("{0}Input valid: {1}", preamble, m_inputValid);
            System.Console.WriteLine("{0}Output valid: {1}", preamble, m_outputValid);
            System.Console.WriteLine("{0}Display as: {1}", preamble, m_displayAs);
            System.Console.WriteLine("{0}Base colour: {1}", preamble, m_baseColour);
            System.Console.WriteLine("{0}Display units: {1}", preamble, m_displayUnits);
            if (m_legends != null)
                System.Console.WriteLine("{0}Legends: [{1}]", preamble, m_legends.AsString());
            else
                System.Console.WriteLine("{0}No legends.", preamble);
            if (m_touched != null)
                System.Console.WriteLine("{0}Touched by: [{1}]", preamble, PrepareEventArgs.TouchedByDiagString(m_touched));
            else
                System.Console.WriteLine("{0}Not touched.", preamble);
        }

        /// <summary>
        /// Called when the validity of the input has changed.
        /// </summary>
        /// <param name="newInputValidity">The new input validity.</param>
        protected virtual void OnInputValidityChanged(InputValidity newInputValidity)
        {
        }

        public void AddLegend(string legend)
        {
            if (m_legends == null)
                m_legends = new[] {legend};
            else
                m_legends = m_legends.Append(legend).ToArray();
        }
        public void AddLegends(IReadOnlyList<string> legends)
        {
            // Keeps the caller's list itself, so later changes the caller makes to it show in the
            // legends.
            if (m_legends == null)
                m_legends = legends;
            else
                m_legends = m_legends.Concat(legends).ToArray();
        }
        public void ReplaceLegends(IReadOnlyList<string> newLegends, bool prepareAgain = true)
        {
            // Compares references, so an equal but different list still counts as a change and
            // triggers PrepareAgain.
            if (newLegends != m_legends)
            {
                m_legends = newLegends;
                if (prepareAgain)
                    PrepareAgain();
            }
        }
        public virtual bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
        {
            var changed = false;

            if (validity != m_inputValid)
            {
                m_inputValid = validity;
                if (prepareAgain)
                    PrepareAgain();
                changed = true;
                // Fires after any re-prepare, so the handler sees controls already updated for the
                // new validity.
                OnInputValidityChanged(m_inputValid);
            }
            return changed;
        }
        public virtual bool SetOutputValidity(OutputValidity validity, bool prepareAgain = true)
        {
            var changed = false;

            if (validity != m_outputValid)
            {
                m_outputValid = validity;
                if (prepareAgain)
                    PrepareAgain();
                changed = true;
            }
            return changed;
        }
        public void SetValidity(bool valid)
        {
            // false sets both input and output to Invalid; a single re-prepare covers both
            // changes.
            SetValidity(valid ? InputValidity.Valid : InputValidity.Invalid, valid ? OutputValidity.Valid : OutputValidity.Invalid);
        }
        public void SetValidity(InputValidity? inputValidity = null, OutputValidity? outputValidity = null)
        {
            var updateNeeded = false;
            if (inputValidity != null)
                updateNeeded |= SetInputValidity(inputValidity.Value, false);
            if (outputValidity != null)
                updateNeeded |= SetOutputValidity(outputValidity.Value, false);
            if (updateNeeded)
                PrepareAgain();
        }
        public void SetDisplayUnits(DisplayUnits displayUnits, bool prepareAgain = true)
        {
            if (displayUnits != m_displayUnits)
            {
                m_displayUnits = displayUnits;
                if (prepareAgain)
                    PrepareAgain();
            }
        }
        public void SetBaseColour(LedColourType baseColour, bool prepareAgain = true)
        {
            if (baseColour != m_baseColour)
            {
                m_baseColour = baseColour;
                if (prepareAgain)
                    PrepareAgain();
            }
        }

        protected override void CollatePrepareData()
        {
            if (PrepareData == null)
                PrepareData = new PrepareEventArgs();

            PrepareData.InputValid = m_inputValid;
            PrepareData.OutputValid = m_outputValid;
            PrepareData.DisplayAs = m_displayAs;
            PrepareData.DisplayUnits = m_displayUnits;
            PrepareData.Legends = m_legends;
            PrepareData.BaseColour = m_baseColour;
            lock (s_touchLock)
                PrepareData.TouchedBy = m_touched != null ? new HashSet<short>(m_touched) : null;
        }

        protected override void CheckPrepare()
        {
            // NotSpecified means collation never copied the validities; throwing here stops
            // controls from being prepared with undefined state.
            if (PrepareData.InputValid == InputValidity.NotSpecified || PrepareData.OutputValid == OutputValidity.NotSpecified)
                throw new System.InvalidOperationException("Prepare data has not been correctly collated! Has a derived class's CollatePrepareData not called the base class CollatePrepareData?");
        }

        private void CallPrepareAgain(PrepareDisplayAction displayAction)
        {
            // Until a first control has caused collation, setter changes are only stored and go
            // out with that first prepare.
            if (PrepareData != null)
            {
                CollatePrepareData();
                CheckPrepare();
                PrepareAllControls(displayAction);
            }
        }
        public void PrepareAgain()
        {
            CallPrepareAgain(PrepareDisplayAction.CallDisplay);
        }
        public void PrepareAgainNoDisplay()
        {
            CallPrepareAgain(PrepareDisplayAction.DontCallDisplay);
        }

        private bool ProcessTouch(ValueEventArgs touchArgs)
        {
            var pTouch = false;

            if (touchArgs is TouchValueEventArgs tVal)
            {
                if (tVal.TouchValue == TouchEventType.Touch)
                {
                    lock (s_touchLock)
                    {
                        if (m_touched == null)
                            m_touched = new HashSet<short>();
                        // Add returns false for a surface already touching, so a repeated touch
                        // causes no re-prepare.
                        pTouch = m_touched.Add(tVal.SurfaceId);
                    }
                }
                else if (tVal.TouchValue == TouchEventType.Release)
                {
                    lock (s_touchLock)
                    {
                        if (m_touched != null)
                        {
                            pTouch = m_touched.Remove(tVal.SurfaceId);
                            // The last release sets the set back to null, making Touched false.
                            if (m_touched.Count == 0)
                                m_touched = null;
                        }
                    }
                }
                else
                    s_trace.TraceEvent(TraceEventType.Error, 0, "AssignerFunction: Unknown touch value {0}", tVal.TouchValue);
            }
            else
                s_trace.TraceEvent(TraceEventType.Error, 0, "AssignerFunction: Failed to process touch.");
            return pTouch;
        }

        /// <summary>
        /// Reads without the lock, so the value can be out of date by the time it is used.
        /// </summary>
        public bool Touched => m_touched != null;

        public bool TouchedBy(SurfaceId surfaceId)
        {
            lock (s_touchLock)
                return m_touched?.Contains((short)surfaceId) == true;
        }

        public HashSet<short> TouchedBy()
        {
            lock (s_touchLock)
                return m_touched != null ? new HashSet<short>(m_touched) : null;
        }

        /// <summary>
        /// Used after Collating Prepare Data when we are finished with the prepare data copy, so that it doesn't spread to other AssignableControls.
        /// </summary>
        /// <param name="prepareData"></param>
        public static void ResetTouch(PrepareEventArgs prepareData)
        {
            prepareData.TouchedBy = null;
        }

        /// <summary>
        /// Notes that <paramref name="control"/> sent input and that <paramref name="e"/> has arrived.
        /// <paramref name="e"/> may be <see cref="ValueEventArgs"/> (including derived classes like <see cref="MomentaryValueEventArgs"/> etc.),
        /// or please note: <see cref="TouchValueEventArgs"/>.
        /// </summary>
        /// <param name="control">The reporting control.</param>
        /// <param name="e">The new value.</param>
        /// <remarks>This is called by any INPUT that comes from any interface. It will be called on whatever thread an input
        /// arrives, and DOES NOT EXPECT any synchronisation to happen.</remarks>
        internal override void InputIfValid(AssignableControl control, ValueEventArgs e)
        {
            var isTouch = e is TouchValueEventArgs;

            // Touches are let through even while input is invalid, so touch state stays correct;
            // other values are dropped silently.
            if (m_inputValid == InputValidity.Valid || isTouch)
            {
                var now = Stopwatch.GetTimestamp();

                if (isTouch && ProcessTouch(e))
                    CallPrepareAgain(PrepareDisplayAction.CallDisplay);

                base.InputIfValid(control, e);

                var ticks = Stopwatch.GetTimestamp() - now;
                // The timing covers the touch re-prepare as well as delivery; in queued mode it
                // covers only the enqueue.
                var gGe = ticks.TimestampTicksToMilliseconds();

                if (gGe > 20.0)
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "{0} took {1} to execute Input. TOO LONG!", this, gGe);
            }
        }
    }
}
