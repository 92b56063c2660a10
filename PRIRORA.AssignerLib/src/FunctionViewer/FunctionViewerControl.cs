using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.FunctionViewer
{
    /// <summary>
    /// A control that watches one function: it is assigned to it on construction and keeps the
    /// last value and prepare data the function sent, raising ValueChanged on each new value.
    /// </summary>
    public class FunctionViewerControl : AutoEventAssignerControl
    {
        public FunctionViewerControl(FunctionId functionId)
            : base(nameof(FunctionViewerControl))
        {
            DisplayChanged += (sender, e) =>
            {
                Value = e;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            };
            PrepareChanged += (sender, e) => PrepareData = e;
            Assigner.TheAssigner.AssignById(this, functionId);
        }

        public ValueEventArgs Value { get; private set; }

        public PrepareEventArgs PrepareData { get; private set; }

        public event EventHandler ValueChanged;
    }
}
