using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// A control that hands what its function sends on as events, for code that isn't a control
    /// class of its own.
    /// </summary>
    public class EventAssignerControl : AssignerControl
    {
        public EventAssignerControl(string name, AssignerRegularity regularity, int regular = 0, int index = 0)
            : base(name, regularity, regular, index)
        {
        }

        public EventAssignerControl(ControlId controlId)
            : base(controlId)
        {
        }

        public event EventHandler<ValueEventArgs> DisplayChanged;
        public event EventHandler<PrepareEventArgs> PrepareChanged;
        public event EventHandler ProcessDisconnectChanged;

        public override void Display(ValueEventArgs e)
        {
            DisplayChanged?.Invoke(this, e);
        }

        public override void Prepare(PrepareEventArgs e)
        {
            PrepareChanged?.Invoke(this, e);
        }

        protected override void OnProcessDisconnect()
        {
            ProcessDisconnectChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Takes the control off its function and out of the Assigner before it is dropped.
        /// </summary>
        public void PrepareForDestroy()
        {
            Dispose();
        }
    }
}
