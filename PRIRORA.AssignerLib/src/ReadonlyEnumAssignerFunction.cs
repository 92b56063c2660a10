using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This provides an object that represents an enum input that is connected to a single SpecialLedAndStatusDisplay.
	/// </summary>
	public class ReadonlyEnumAssignerFunction<TEnum> : EnumAssignerFunction<TEnum> where TEnum: struct
	{
		/// <summary>
		/// Constructor
		/// </summary>.
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function withing the regular.</param>
		/// <param name="initialValue">The initial value of the function.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		public ReadonlyEnumAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, TEnum initialValue, IReadOnlyList<string> legends = null) :
			this(name, regularity, regular, index, EnumValueEventArgs<TEnum>.GetEnumValueEventArgs(initialValue), legends)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>.
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function withing the regular.</param>
		/// <param name="initialValue">The initial value of the function.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		public ReadonlyEnumAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, EnumValueEventArgs<TEnum> initialValue, IReadOnlyList<string> legends = null) :
			base(name, regularity, regular, index, initialValue)
		{
			// Legends are optional; a null list adds nothing.
			if (null != legends)
				AddLegends(legends);
			// The enum base sets its own input validity, so it is overridden after construction to
			// mark this copy as read-only.
			SetInputValidity(InputValidity.InputNotRequired, true);
		}

		/// <summary>
		/// This shouldn't get called for read only functions.
		/// </summary>
		protected internal override void  Input(ValueEventArgs e)
		{
			// Ignore
		}  
	}
}
