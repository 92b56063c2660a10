/*
 * Adds a second event to EventAssignerControl that follows output validity. Display passes every
 * value to the base event and remembers it, but raises DisplayIfValidChanged only while the last
 * Prepare reported valid output. Prepare raises it with null when output turns invalid and with
 * the remembered value when output turns valid again.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// An EventAssignerControl whose DisplayIfValidChanged carries the function's value only while
    /// its output is valid, and null when the output stops being valid.
    /// </summary>
    public class DisplayIfValidEventAssignerControl : EventAssignerControl
    {
        /// <summary>
        /// Starts false, so values that arrive before any Prepare are stored but not raised.
        /// </summary>
        private bool m_outputValid;
        private ValueEventArgs m_lastValue;

        public DisplayIfValidEventAssignerControl(string name, AssignerRegularity regularity, int regular = 0, int index = 0)
            : base(name, regularity, regular, index)
        {
        }

        public event EventHandler<ValueEventArgs> DisplayIfValidChanged;

        public override void Display(ValueEventArgs e)
        {
            base.Display(e);
            // The value is kept even while output is invalid, so the latest one is replayed when
            // output becomes valid.
            m_lastValue = e;
            if (m_outputValid)
            {
                DisplayIfValidChanged?.Invoke(this, e);
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            base.Prepare(e);
            bool outputValid = e.OutputValid == OutputValidity.Valid;
            if (outputValid != m_outputValid)
            {
                m_outputValid = outputValid;
                if (!outputValid)
                {
                    DisplayIfValidChanged?.Invoke(this, null);
                }
                else if (m_lastValue != null)
                {
                    DisplayIfValidChanged?.Invoke(this, m_lastValue);
                }
            }
        }
    }
}
