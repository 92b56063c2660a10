/*
 * Passes every input, of any event-args type, unchanged to subscribers of InputReceived. The
 * function has no initial value.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class EventAssignerFunction : AssignerFunction
    {
        public event EventHandler<ValueEventArgs> InputReceived;

        /// <summary>
        /// Passes null as the initial value.
        /// </summary>
        public EventAssignerFunction(FunctionId functionId, DisplayAs displayAs) : base(functionId, displayAs, null)
        {
        }

        public EventAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            DisplayAs displayAs)
            : this(new FunctionId(name, regularity, regular, index), displayAs)
        {
        }

        protected override internal void Input(ValueEventArgs e)
        {
            // With no subscribers, the input is dropped.
            InputReceived?.Invoke(this, e);
        }
    }
}
