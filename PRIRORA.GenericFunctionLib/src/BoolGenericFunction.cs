using PRIRORA.NetworkTypes;
using System.Linq;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// GenericFunction for use with BoolValues
	/// </summary>
	public abstract class BoolGenericFunction : GenericFunction
	{
		/// <summary>
		/// GenericFunction for use with BoolValues
		/// </summary>
		/// <param name="initValue">
		/// The starting value for the function
		/// </param>
		/// <param name="excludeFromLinking">
		/// True to exclude from linking
		/// </param>
		protected BoolGenericFunction(BoolValueEventArgs initValue, bool excludeFromLinking = false)
			: base(initValue, excludeFromLinking) { }

		/// <summary>
		/// Current bool value
		/// </summary>
		public BoolValueEventArgs CurrentBoolValue
		{
			// A hard cast: it throws InvalidCastException if the base value is ever something
			// other than a BoolValueEventArgs.
			get { return (BoolValueEventArgs)CurrentValue; }
		}

		/// <summary>
		/// Whether the bool value is on, without grouping taken into consideration
		/// </summary>
		public bool LocallyOnWithoutGrouping
		{
			// Reads the ungrouped value, so a group override does not change this result, unlike
			// CurrentBoolValue.
			get { return ((BoolValueEventArgs)CurrentUngroupedValue).BoolValue; }
		}
	}
}
