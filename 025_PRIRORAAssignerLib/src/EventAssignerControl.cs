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

        public override void Display(ValueEventArgs e)
        {
            DisplayChanged?.Invoke(this, e);
        }

        public override void Prepare(PrepareEventArgs e)
        {
            PrepareChanged?.Invoke(this, e);
        }
    }
}
