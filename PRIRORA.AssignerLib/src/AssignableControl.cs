using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// The control side of an assignment: it sends input to the one function it is assigned to,
    /// and that function prepares it and sends it values to display.
    /// </summary>
    public abstract class AssignableControl
    {
        private readonly object m_functionLock = new object();
        private AssignableFunction m_function;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AssignableControl");

        protected AssignableControl(ControlId id)
        {
            Id = id;
        }

        public ControlId Id { get; }

        public int Index => Id.Index;

        /// <summary>
        /// The function this control is assigned to; null until the first assignment.
        /// </summary>
        public AssignableFunction Function => m_function;

        public abstract void Prepare(PrepareEventArgs e);

        public abstract void Display(ValueEventArgs e);

        /// <summary>
        /// A message from the assigned function; ignored unless a control shows messages.
        /// </summary>
        public virtual void DisplayMessage(MsgEventArgs m)
        {
        }

        /// <summary>
        /// A message the function sends to all its controls.
        /// </summary>
        public virtual void AllDisplayMessage(MsgEventArgs m)
        {
            DisplayMessage(m);
        }

        /// <summary>
        /// Input from this control to its function; dropped while unassigned.
        /// </summary>
        public void Send(ValueEventArgs e)
        {
            m_function?.InputIfValid(this, e);
        }

        /// <summary>
        /// Shows the assigned function's last displayed value again.
        /// </summary>
        public void RefreshDisplay()
        {
            var value = m_function?.LastDisplayedValue;
            if (value != null)
            {
                TimedDisplay(value);
            }
        }

        internal void AssignFunction(AssignableFunction function)
        {
            AssignableFunction previous;
            lock (m_functionLock)
            {
                previous = m_function;
                m_function = function;
            }

            previous?.RemoveControlFromControlList(this);
            function.AddControlToControlListAndUpdate(this);
        }

        /// <summary>
        /// Takes the control off its function, so it gets nothing more from it.
        /// </summary>
        protected void Unassign()
        {
            AssignableFunction previous;
            lock (m_functionLock)
            {
                previous = m_function;
                m_function = null;
            }

            previous?.RemoveControlFromControlList(this);
        }

        /// <summary>
        /// The function is going away: the control is assigned to the Assigner's No Function.
        /// </summary>
        internal void PassOnInformOfDisconnect()
        {
            AssignFunction(Assigner.TheAssigner.NoFunction);
            OnProcessDisconnect();
        }

        /// <summary>
        /// Called after the control has been moved off a function that went away.
        /// </summary>
        protected virtual void OnProcessDisconnect()
        {
        }

        internal void TimedPrepare(PrepareEventArgs e)
        {
            var start = Stopwatch.GetTimestamp();
            Prepare(e);
            TraceIfSlow("Prepare", start);
        }

        internal void TimedDisplay(ValueEventArgs e)
        {
            var start = Stopwatch.GetTimestamp();
            Display(e);
            TraceIfSlow("Display", start);
        }

        private void TraceIfSlow(string what, long start)
        {
            var milliseconds = start.MillisecondsSinceTimestamp();
            if (milliseconds > 20.0)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "{0} took {1}ms to {2}. TOO LONG!", this, milliseconds, what);
            }
        }

        public override string ToString()
        {
            return GetType().Name + " ID: " + Id;
        }
    }
}
