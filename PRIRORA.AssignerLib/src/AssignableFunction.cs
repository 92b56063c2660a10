using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Applications using libAssigner should extend <see cref="AssignableFunction"/> to produce their own Function types for their assignable functions.
    /// Each Function object must contain a (probably unique) <see cref="string"/> Name, <see cref="AssignerRegularity"/>, a regular <see langword="int"/>
    /// to indicate how many to make of each instance, and a unique index for each instance. It must also contain an initial display value of.
    /// an appropriate EventArgs to display when a control is assigned or a new assignment is made.
    /// </summary>
    public abstract class AssignableFunction
    {
        /// <summary>
        /// Identity is fixed at construction; Name, Regularity, Regular and Index all read through
        /// it, so they cannot drift apart.
        /// </summary>
        public FunctionId Id { get; }
        public string Name => Id.Name;
        public AssignerRegularity Regularity => Id.Regularity;
        public int Regular => Id.Regular;
        public int Index => Id.Index;
        public static ValueEventArgs NoValueEventArgs { get; } = new ValueEventArgs();

        /// <summary>
        /// Stays null until the first collation; AssignerFunction's PrepareAgain does nothing while
        /// it is null, so a function is only re-prepared after a control has been added.
        /// </summary>
        protected internal PrepareEventArgs PrepareData { get; protected set; }
        /// <summary>
        /// Set on every input before it is queued or run, so SendMessage goes to whichever control
        /// reported most recently, even if Input has not yet run for it.
        /// </summary>
        private AssignableControl LastControl { get; set; }
        public ValueEventArgs LastDisplayedValue => m_lastDisplayedValue;

        /// <summary>
        /// Null rather than empty when no controls are assigned; every reader must handle null, and
        /// removal sets it back to null when the last control goes.
        /// </summary>
        private List<AssignableControl> m_controls;
        private ValueEventArgs m_lastDisplayedValue;
        /// <summary>
        /// Counts control-list copies handed out and not yet returned; it is a byte, so more than
        /// 255 copies outstanding at once would wrap it.
        /// </summary>
        private byte m_copiesCount;

        /// <summary>
        /// One lock shared by every function instance, guarding each instance's control list and
        /// copy count.
        /// </summary>
        private static readonly object s_controlsLock = new object();
        /// <summary>
        /// Not guarded by any lock, so additions should not race with input threads reading it in
        /// InputIfValid.
        /// </summary>
        private static readonly HashSet<AssignableFunction> s_untouchables = new HashSet<AssignableFunction>();
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AssignableFunction");

        protected AssignableFunction(string name, AssignerRegularity regularity, int regular, int index, ValueEventArgs initVal)
            : this(new FunctionId(name, regularity, regular, index), initVal)
        {
        }
        protected AssignableFunction(FunctionId functionId, ValueEventArgs initVal)
        {
            Id = functionId;
            m_controls = null;
            m_lastDisplayedValue = initVal;
        }

        protected internal abstract void Input(ValueEventArgs e);

        /// <summary>
        /// Countdown of inputs still to be dumped to the console; each non-programmatic input on a
        /// function outside the untouchables set uses one up.
        /// </summary>
        private static int s_touch;
        internal static int Touch
        {
            set
            {
                s_touch = value;
            }
        }

        /// <summary>
        /// Despite its name this holds the function itself, not a hash;
        /// ExcludeLastShownFromTouchTerminalCommand adds it to the untouchables.
        /// </summary>
        private static AssignableFunction s_lastTouchCmdFunctionHash;

        public void ExcludeFromTouchTerminalCommand()
        {
            s_untouchables.Add(this);
        }
        public static void ExcludeLastShownFromTouchTerminalCommand()
        {
            Console.WriteLine("Adding last function shown to untouchables....");
            // If nothing has been shown yet this adds null to the set, which HashSet accepts.
            s_untouchables.Add(s_lastTouchCmdFunctionHash);
        }

        public void ShowIdAndType(string preamble)
        {
            Console.WriteLine("{0}Name: \"{1}\"  Regularity: {2}  Regular: {3}  Index: {4}",
                              preamble, Id.Name, Id.Regularity, Id.Regular, Id.Index);
            Console.WriteLine("{0}Type: {1}", preamble, GetType());
        }

        /// <summary>
        /// Show detail about this function object, prepending prearmble to each line written to the console.
        /// The base class Show function calls <see cref="ShowAssignableFunction"/>(preamble), so derived classes
        /// should always call base.Show first.
        /// </summary>
        /// <param name="preamble"></param>
        public virtual void Show(string preamble)
        {
            ShowAssignableFunction(preamble);
        }

        /// <summary>
        /// Return a string listing all the ControlIds currently assigned to this function
        /// </summary>
        public string GetAssignedControlsString()
        {
            string csId = string.Empty;

            // The copy is iterated outside the lock, so controls can be added or removed meanwhile
            // without breaking the enumeration.
            var ctrls = GetCopyOfControlList();
            if (ctrls != null)
            {
                try
                {
                    var cString = ctrls.ToList();
                    if (cString.Count > 0)
                        csId = cString.Select(c => c.Id).Aggregate(string.Empty, (s, id) => string.IsNullOrEmpty(s) ? "(" + id + ")" : s + ", (" + id + ")");
                }
                finally
                {
                    // Must run even if formatting throws, otherwise the copy count never drops and
                    // WaitForPendingUpdates waits its full second.
                    ReturnControlsCopy();
                }
            }
            return csId;
        }

        /// <summary>
        /// Called by <see cref="Show"/> to allow this AssignableFunction to show itself.
        /// Helper for deriving classes. Will not print information about any derived class instance info.
        /// </summary>
        /// <param name="preamble"></param>
        protected void ShowAssignableFunction(string preamble)
        {
            ShowIdAndType(preamble);
            // Reads the list without taking the lock; ListControls then takes it for the actual
            // listing.
            if (m_controls?.Count > 0)
            {
                Console.WriteLine("{0}Connected controls:", preamble);
                Console.Write("{0}", ListControls(preamble + "  "));
            }
            else
                Console.WriteLine("{0}No controls connected.", preamble);

            if (PrepareData != null)
            {
                Console.WriteLine("{0}Prepare data:", preamble);
                Console.WriteLine("{0}  {1}", preamble, PrepareData);
            }
            else
                Console.WriteLine("{0}No prepare data - never prepared?", preamble);

            if (LastDisplayedValue != null)
            {
                Console.WriteLine("{0}Last displayed value:", preamble);
                Console.WriteLine("{0}  {1}", preamble, LastDisplayedValue);
            }
            else
                Console.WriteLine("{0}No last displayed value.", preamble);
        }

        /// <summary>
        /// Returns a list containing copies of the current list of <see cref="AssignableControl"/>s associated with this function or
        /// <see langword="null"/> if none. Each call to this function must be matched with a call to 'ReturnControlsCopy'.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<AssignableControl> GetCopyOfControlList()
        {
            List<AssignableControl> ctrls = null;
            lock (s_controlsLock)
            {
                if (m_controls != null)
                {
                    // A snapshot taken under the lock; callers iterate it unlocked and must pair
                    // the call with ReturnControlsCopy.
                    ctrls = new List<AssignableControl>(m_controls);
                    m_copiesCount += 1;
                }
            }
            return ctrls;
        }

        /// <summary>
        /// Tells us that we have returned a controls copy made with <see cref="GetCopyOfControlList"/>.
        /// </summary>
        private void ReturnControlsCopy()
        {
            lock (s_controlsLock)
            {
                // Guards against underflow if a return is ever unmatched, since the byte count
                // would otherwise wrap to 255.
                if (m_copiesCount > 0)
                    m_copiesCount -= 1;
            }
        }

        /// <summary>
        /// Add a control to our list of assigned controls.
        /// </summary>
        /// <param name="assignableControl"></param>
        private void AddControlToControlList(AssignableControl assignableControl)
        {
            // The shared no-function never records its controls, but ControlAdded still fires for
            // it.
            if (this != Assigner.TheAssigner.NoFunction) // We don't care about any function that is the No Function.
            {
                lock (s_controlsLock)
                {
                    if (m_controls == null)
                        m_controls = new List<AssignableControl>(1);
                    m_controls.Add(assignableControl);
                }
            }

            ControlAdded();
        }

        /// <summary>
        /// Used by derived class to know when a new control has been added.
        /// </summary>
        protected virtual void ControlAdded()
        {
        }

        /// <summary>
        /// Collate all prepare data as we can now see it to send to displays.
        /// </summary>
        protected virtual void CollatePrepareData()
        {
        }

        /// <summary>
        /// Called from <see cref="AddControlToControlListAndUpdate"/> before prepare - must be overriden in derived class to check that derived class's prepare is OK.
        /// </summary>
        protected virtual void CheckPrepare()
        {
        }

        internal void AddControlToControlListAndUpdate(AssignableControl assignableControl)
        {
            PriroraAssert.Assert(assignableControl != null);
            AddControlToControlList(assignableControl);

            // A function that is not ready gets the control recorded but receives no prepare or
            // display.
            if (FunctionReady())
            {
                // Prepare data is collated only once, on the first ready add; later adds reuse it
                // until PrepareAgain recollates.
                if (PrepareData == null)
                {
                    CollatePrepareData();
                    CheckPrepare();
                }
                if (PrepareData != null)
                {
                    // Each control gets its own clone, so a control altering its prepare data
                    // cannot affect other controls or the stored copy.
                    assignableControl.TimedPrepare((PrepareEventArgs)PrepareData.Clone());
                    // Display follows prepare so the control already has its formatting and
                    // validity when the value arrives.
                    if (LastDisplayedValue != null)
                        assignableControl.TimedDisplay(LastDisplayedValue);
                }
                else
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to find prepare data for function {0}", this);
            }
        }

        /// <summary>
        /// Remove a control from our list of assigned controls.
        /// </summary>
        /// <param name="assignableControl"></param>
        internal void RemoveControlFromControlList(AssignableControl assignableControl)
        {
            // We don't care about any function that is the No Function.
            if (this != Assigner.TheAssigner.NoFunction)
            {
                lock (s_controlsLock)
                {
                    if (m_controls != null)
                    {
                        m_controls.Remove(assignableControl);
                        // Returning to null keeps "no controls" as a single state that NumControls
                        // and Show both check for.
                        if (m_controls.Count == 0)
                            m_controls = null;
                    }
                }
            }
            ControlRemoved();
        }

        /// <summary>
        /// Used by derived class to know when a control has been removed.
        /// </summary>
        protected virtual void ControlRemoved()
        {
        }

        /// <summary>
        /// Waits up to a second for all outstanding copies of the control list to be returned.
        /// </summary>
        internal void WaitForPendingUpdates()
        {
            // Polls the count without the lock; it waits at most about 1000 ms of TickCount,
            // sleeping 1 ms per loop.
            if (m_copiesCount > 0)
            {
                var maxWaitTime = Environment.TickCount + 1000;
                var c = 0;

                while (m_copiesCount > 0 && Environment.TickCount < maxWaitTime)
                {
                    Thread.Sleep(1);
                    c += 1;
                }

                s_trace.TraceEvent(TraceEventType.Information, 0,
                    "WaitForPendingUpdates: Looped {0} times waiting for pending updates.", c);
                // Strictly greater, so finishing exactly on the deadline tick is not reported as a
                // timeout.
                if (Environment.TickCount > maxWaitTime)
                    s_trace.TraceEvent(TraceEventType.Error, 0, "WaitForPendingUpdates: Timed out waiting for pending updates to complete.");
            }
        }

        /// <summary>
        /// Get the number of AssignableControls assigned to this function.
        /// </summary>
        public int NumControls
        {
            get
            {
                lock (s_controlsLock)
                    return m_controls?.Count ?? 0;
            }
        }

        /// <summary>
        /// Produces a string listing the controls assigned to this function.
        /// </summary>
        /// <returns></returns>
        internal string ListControls(string preamble)
        {
            lock (s_controlsLock)
            {
                if (m_controls == null)
                    return string.Empty;
                var sb = new StringBuilder();
                foreach (var c in m_controls)
                {
                    // Marks the most recent input source with "->".
                    if (c == LastControl)
                        sb.Append(preamble).Append("->").Append(c).Append("\r\n");
                    else
                        sb.Append(preamble).Append(c).Append("\r\n");
                }
                return sb.ToString();
            }
        }

        protected enum PrepareDisplayAction
        {
            CallDisplay,
            DontCallDisplay,
        }

        /// <summary>
        /// Call this function to get information sent to all assigned <see cref="AssignableControl"/>s. Updates their prepare information
        /// and displays it on any controls with displays (if displayAction included CallDisplay).
        /// </summary>
        /// <param name="displayAction"></param>
        protected void PrepareAllControls(PrepareDisplayAction displayAction = PrepareDisplayAction.CallDisplay)
        {
            var ctrls = GetCopyOfControlList();
            if (ctrls != null)
            {
                try
                {
                    // Assumes PrepareData is non-null; one clone is shared by every control in
                    // this pass, unlike the per-control clone made when a control is added.
                    var prepareData = (PrepareEventArgs)PrepareData.Clone();

                    foreach (var c in ctrls)
                    {
                        try
                        {
                            c.TimedPrepare(prepareData);
                            if (displayAction == PrepareDisplayAction.CallDisplay && LastDisplayedValue != null)
                                c.TimedDisplay(LastDisplayedValue);
                        }
                        catch (Exception e)
                        {
                            // A failure on one control is logged and the loop moves on to the
                            // rest, unless the process is set to terminate on unhandled
                            // exceptions.
                            s_trace.TraceEvent(TraceEventType.Error, "{0}: PrepareAllControls updating {1} got exception: {2}", this, c, e);
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                                throw;
                        }
                    }
                }
                finally
                {
                    ReturnControlsCopy();
                }
            }
        }

        public void ProcessDisconnectAllControls()
        {
            var ctrls = GetCopyOfControlList();
            if (ctrls != null)
            {
                try
                {
                    foreach (var c in ctrls)
                        c.PassOnInformOfDisconnect();
                }
                finally
                {
                    ReturnControlsCopy();
                }
            }
        }

        /// <summary>
        /// Called when a control is added so that derived classes can decide whether Input can be called correctly under the current conditions,
        /// and the function is 'ready'.
        /// </summary>
        protected virtual bool FunctionReady()
        {
            return true;
        }

        /// <summary>
        /// Send a value + display formatting (such as base colour etc!) to all displays.
        /// Not thread-safe, should only be called on a dedicated thread.
        /// </summary>
        /// <param name="e"></param>
        public virtual void SendToDisplays(ValueEventArgs e)
        {
            // Values not marked immutable are cloned so the caller can reuse or alter its object
            // without changing what later controls are shown.
            m_lastDisplayedValue = e.CanBeConsideredImmutable ? e : (ValueEventArgs)e.Clone();
            SendLastValueToDisplays();
        }

        /// <summary>
        /// Clear the last displayed value WITHOUT sending the clear value to displays.
        /// Call before call to PrepareAllControls only, to make sure that no displays receive incorrectly validated data.
        /// You should have specially handled this in the associated call to 'PrepareAgain'.
        /// </summary>
        protected void ClearLastDisplayedValueWithoutSending()
        {
            // With the value null, PrepareAllControls and new assignments skip the display step
            // until SendToDisplays stores a value again.
            m_lastDisplayedValue = null;
        }

        /// <summary>
        /// Send the current stored value to all displays.
        /// Not thread-safe, should only be called on a dedicated thread.
        /// </summary>
        private void SendLastValueToDisplays()
        {
            var ctrls = GetCopyOfControlList();
            if (ctrls != null)
            {
                try
                {
                    foreach (var c in ctrls)
                    {
                        try
                        {
                            c.TimedDisplay(LastDisplayedValue);
                        }
                        catch (Exception e)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, "{0}: TimedDisplay on {1} of value {2} got exception: {3}", this, c, LastDisplayedValue, e);
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                                throw;
                        }
                    }
                }
                finally
                {
                    ReturnControlsCopy();
                }
            }
        }

        /// <summary>
        /// Sends the <paramref name="m"/> MsgEventArgs to only the last control from which an input was received.
        /// </summary>
        /// <param name="m">MsgEventArgs to send.</param>
        public void SendMessage(MsgEventArgs m)
        {
            LastControl?.DisplayMessage(m);
        }

        /// <summary>
        /// Sends the <paramref name="m"/> MsgEventArgs to all the controls currently associated with this function.
        /// </summary>
        /// <param name="m">MsgEventArgs to send.</param>
        public void AllSendMessage(MsgEventArgs m)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "AllSendMessage gets \"{0}\"", m);
            var ctrls = GetCopyOfControlList();
            if (ctrls != null)
            {
                try
                {
                    foreach (var c in ctrls)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "    AllSendMessage sending to control [{0}]", c);
                        c.AllDisplayMessage(m);
                    }
                }
                finally
                {
                    ReturnControlsCopy();
                }
            }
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
        internal virtual void InputIfValid(AssignableControl control, ValueEventArgs e)
        {
            // Programmatic input skips the touch-terminal dump and the low-latency notification
            // but is still delivered.
            if (!e.IsProgrammaticInput)
            {
                if (s_touch > 0 && !s_untouchables.Contains(this))
                {
                    Console.WriteLine("Function got input value [{0}]", e);
                    Show("  ");
                    s_touch -= 1;
                    s_lastTouchCmdFunctionHash = this;
                }
                Assigner.TheAssigner.LowLatency("FUNCTION: " + Name);
            }

            LastControl = control;

            // Once single-thread mode is on, Input runs on the queue's thread instead of the
            // caller's, so it runs after this method returns.
            if (s_queue != null)
                s_queue.Enqueue(new InputInfo(this, e));
            else
                Input(e);
        }

        private class InputInfo
        {
            public AssignableFunction TheFunction { get; }
            public ValueEventArgs TheValue { get; }

            public InputInfo(AssignableFunction function, ValueEventArgs value)
            {
                this.TheFunction = function;
                this.TheValue = value;
            }
        }
        private static PcDataQueue<InputInfo> s_queue;

        internal static void UseSingleThreadForInput()
        {
            // The assert flags a second call, and the null check keeps the first queue in place if
            // asserts do not stop execution.
            PriroraAssert.Assert(s_queue == null, "You should only ask for single threading to be enabled once.");
            if (s_queue == null)
                s_queue = new PcDataQueue<InputInfo>("Single Thread Assigner Input Queue", s_trace, InputAction, ThreadPriority.Normal);
        }

        private static void InputAction(InputInfo inputInfo)
        {
            // Runs on the queue's single thread, so Input calls from all functions are serialised
            // in arrival order.
            inputInfo.TheFunction.Input(inputInfo.TheValue);
        }

        public override string ToString()
        {
            var sb = new StringBuilder(base.ToString(), 128);
            sb.Append(" ID: ").Append(Id);
            return sb.ToString();
        }
    }
}
