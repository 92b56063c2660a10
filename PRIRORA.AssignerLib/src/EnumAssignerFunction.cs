/*
 * Holds an enum-valued function shown as an enum LED, with an optional list of valid entries.
 * CollatePrepareData copies that list into EnumPrepareEventArgs before the base class fills in the
 * rest. UpdateValidEnumEntriesAndValue replaces the list, prepares again without a display, and
 * then optionally sends a new value.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public abstract class EnumAssignerFunction<TEnum> : DisableableAssignerFunction where TEnum : struct
    {
        /// <summary>
        /// Null when no list is given. It is passed into the prepare data unchanged.
        /// </summary>
        private IReadOnlyList<TEnum> m_validEntries;

        protected EnumAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            EnumValueEventArgs<TEnum> initialValue, IReadOnlyList<TEnum> validEntries = null)
            : base(name, regularity, regular, index, DisplayAs.EnumLed, initialValue)
        {
            m_validEntries = validEntries;
        }

        protected EnumAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            TEnum initialValue, IReadOnlyList<TEnum> validEntries = null)
            : this(name, regularity, regular, index, EnumValueEventArgs<TEnum>.GetEnumValueEventArgs(initialValue),
                validEntries)
        {
        }

        /// <summary>
        /// PrepareData must be null or an EnumPrepareEventArgs&lt;TEnum&gt;; otherwise the "as"
        /// cast yields null and setting ValidEnumEntries throws.
        /// </summary>
        protected override void CollatePrepareData()
        {
            // Created on first use. A derived class may already have set a more specific subclass,
            // which is kept.
            if (PrepareData == null)
            {
                PrepareData = new EnumPrepareEventArgs<TEnum>();
            }

            (PrepareData as EnumPrepareEventArgs<TEnum>).ValidEnumEntries = m_validEntries;

            // The base class runs after ValidEnumEntries is set, filling the rest of the same
            // prepare object.
            base.CollatePrepareData();
        }

        public void SendEnumValueToDisplays(TEnum valueToSend)
        {
            SendToDisplays(EnumValueEventArgs<TEnum>.GetEnumValueEventArgs(valueToSend));
        }

        public void SendEnumValueToDisplays(EnumValueEventArgs<TEnum> valueToSend)
        {
            SendToDisplays(valueToSend);
        }

        /// <summary>
        /// Updates assigned enum entries (overriding those specified in constructor), preparing again and optionally displays a different value
        /// </summary>
        /// <param name="newValidEntries"></param>
        /// <param name="newDisplayValue"></param>
        public void UpdateValidEnumEntriesAndValue(IReadOnlyList<TEnum> newValidEntries, TEnum? newDisplayValue)
        {
            // A null newDisplayValue becomes null args, so the overload below sends nothing to the
            // displays.
            UpdateValidEnumEntriesAndValue(newValidEntries,
                newDisplayValue.HasValue
                    ? EnumValueEventArgs<TEnum>.GetEnumValueEventArgs(newDisplayValue.Value)
                    : null);
        }

        /// <summary>
        /// Updates assigned enum entries (overriding those specified in constructor), preparing again and optionally displays a different value
        /// </summary>
        /// <param name="newValidEntries"></param>
        /// <param name="newDisplayValue"></param>
        public void UpdateValidEnumEntriesAndValue(IReadOnlyList<TEnum> newValidEntries,
            EnumValueEventArgs<TEnum> newDisplayValue)
        {
            m_validEntries = newValidEntries;

            // Preparing comes before sending, so the new value is only sent once the new entry
            // list has been prepared.
            PrepareAgainNoDisplay();

            if (newDisplayValue != null)
            {
                SendEnumValueToDisplays(newDisplayValue);
            }
        }
    }
}
