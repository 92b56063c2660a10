/*
 * Integer function that hands each received value, after the base class has clamped it, to the
 * callback given at construction.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class EventIntAssignerFunction : IntAssignerFunction
    {
        private readonly Action<int> m_action;

        /// <summary>
        /// A null initialValue gives no initial IntValueEventArgs. minValue and maxValue default to
        /// the full int range, so no clamping takes place.
        /// </summary>
        public EventIntAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, Action<int> action,
            DisplayAs displayAs = DisplayAs.SimpleInt, int? initialValue = null, int minValue = int.MinValue,
            int maxValue = int.MaxValue)
            : base(name, regularity, regular, index, displayAs, initialValue.HasValue ? new IntValueEventArgs(initialValue.Value) : null, minValue, maxValue)
        {
            m_action = action;
        }

        protected override void IntInput(IntValueEventArgs e)
        {
            // The value is already clamped: with minValue 0 and maxValue 10, an input of 15
            // arrives here as 10.
            m_action(e.IntValue);
        }
    }
}
