using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// Generic function for use with enum entries
	/// </summary>
	/// <typeparam name="TEnum"></typeparam>
	public abstract class EnumGenericFunction<TEnum>
		: GenericFunction
		where TEnum : struct
	{
		/// <summary>
		/// Constructs an EnumGenericFunction
		/// </summary>
		/// <param name="initValue"></param>
		/// <param name="validEntries">
		/// A list of valid values for this function, which will be used to refuse setting this function to a value that isn't valid.
		/// </param>
		/// <param name="excludeFromLinking"></param>
		protected EnumGenericFunction(EnumValueEventArgs<TEnum> initValue, IReadOnlyList<TEnum> validEntries = default(IReadOnlyList<TEnum>), bool excludeFromLinking = false)
			: base(initValue, excludeFromLinking)
		{
			// A null list turns off restriction entirely; RestrictValue then accepts every value.
			m_validEntries = validEntries;
		}

		/// <summary>
		/// The current enum value
		/// </summary>
		public EnumValueEventArgs<TEnum> CurrentEnumValue
		{
			// A hard cast: it throws if the current value is not an EnumValueEventArgs of this
			// same TEnum.
			get { return (EnumValueEventArgs<TEnum>)CurrentValue; }
		}

		/// <summary>
		/// The entries that are considered valid for this function. The list order is also the display order expected of it.
		/// </summary>
		protected internal IReadOnlyList<TEnum> ValidEntries
		{
			get
			{
				return m_validEntries;
			}
		}

		/// <summary>
		/// Restricts the requested value to a valid value, based on the entries in ValidEntries.
		/// </summary>
		/// <param name="requestedVal"></param>
		/// <returns></returns>
		protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
		{
			// With no list there is nothing to check against, so the requested value passes
			// through unchanged, whatever its type.
			if (m_validEntries == null) return requestedVal;

			var requestedEnumValue = requestedVal as EnumValueEventArgs<TEnum>;
			if (requestedEnumValue == null)
			{
				// Only reached when a valid-entry list exists, so a wrong value type is an error
				// only while restriction is active.
				throw new ArgumentException("requestedVal isn't an appropriate EnumValueEventArgs. Can't check if it needs to be restricted.");
			}
			// A value missing from the list falls back to InitValue, not to the current value, so
			// an invalid request resets the function.
			return m_validEntries.Contains(requestedEnumValue.EnumValue) ? requestedVal : InitValue;
		}

		/// <summary>
		/// Updates the GenericFunction's valid enum entries and the GenericFunction's display enum value mapping.
		/// </summary>
		/// <param name="newValidEntries">A list containing the valid enum entries</param>
		/// <param name="newDisplayValue">The desired display value of the GenericFunction</param>
		public void UpdateValidEnumEntries(IReadOnlyList<TEnum> newValidEntries, TEnum newDisplayValue)
		{
			// Wraps the raw enum value so both overloads follow the same update path.
			UpdateValidEnumEntries(newValidEntries, EnumValueEventArgs<TEnum>.GetEnumValueEventArgs(newDisplayValue));
		}

		/// <summary>
		/// Updates the GenericFunction's valid enum entries and the GenericFunction's display enum value mapping.
		/// </summary>
		/// <param name="newValidEntries">A list containing the valid enum entries</param>
		/// <param name="newDisplayValue">The desired display value of the GenericFunction. If null then the GenericFunction's current value will be used instead, or the InitedValue if none has been assigned yet.</param>
		public void UpdateValidEnumEntries(IReadOnlyList<TEnum> newValidEntries, EnumValueEventArgs<TEnum> newDisplayValue = null)
		{
			// this updates the reordering map reference implicitly as the clamping function holds a reference
			m_validEntries = newValidEntries;
			// regenerates the prepare data with new reorder map reference
			GenericAssignerFunction.PrepareAgainNoDisplay();
			// env assignment here to prevent recursion while initing the environment ( the clamping function relies on the member assigned in this function )
			SetValue(newDisplayValue ?? CurrentValueForSetValue);
		}

		/// <summary>
		/// Replaced as a whole by UpdateValidEnumEntries and never edited in place; RestrictValue
		/// reads whichever list is current.
		/// </summary>
		private IReadOnlyList<TEnum> m_validEntries;
	}
}
