/*
 * Casts enum input to TEnum and passes the value to the callback given at construction. The
 * initial value is shown through the enum base class.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class EventEnumAssignerFunction<TEnum> : EnumAssignerFunction<TEnum> where TEnum : struct
    {
        private readonly Action<TEnum> m_action;

        public EventEnumAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            TEnum initialValue, Action<TEnum> action)
            : base(name, regularity, regular, index, initialValue)
        {
            // No null check here, so the action must be non-null or the first matching input
            // throws.
            m_action = action;
        }

        protected override internal void Input(ValueEventArgs e)
        {
            // Only EnumValueEventArgs of this same TEnum reach the action. Every other input is
            // ignored silently.
            if (e is EnumValueEventArgs<TEnum> enumArgs)
            {
                m_action(enumArgs.EnumValue);
            }
        }
    }
}
