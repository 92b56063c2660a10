using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This is an assigner function that has an input that is either null or an integer, and an
	/// output that is the same as its input. 
	/// </summary>
	public abstract class NullableIntAssignerFunction: DisableableAssignerFunction
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function withing the regular.</param>
		/// <param name="initialValue">The initial value of the function.</param>
		/// <param name="baseColour">The base colour to use when lit. Default is green.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		protected NullableIntAssignerFunction(
			string name,
			AssignerRegularity regularity,
			int regular,
			int index,
			NullableIntValueEventArgs initialValue,
			LedColourType baseColour = LedColourType.Green,
			IReadOnlyList<string> legends = null):
				base(
					name,
					regularity,
					regular,
					index,
					DisplayAs.NullableIntDisplay,
					initialValue,
					InputValidity.Validated,
					OutputValidity.Validated, 
					DisplayUnits.NoUnits,
					baseColour)
		{
			// Legends are optional here; a null list leaves the function with no legends rather
			// than failing.
			if (legends != null)
				AddLegends(legends);
		}

		/// <summary>
		/// Alternative Constructor.
		/// </summary>
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function withing the regular.</param>
		/// <param name="initialValue">The initial NullableInt value of the function.</param>
		/// <param name="baseColour">The base colour to use when lit. Default is green.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		protected NullableIntAssignerFunction(
			string name,
			AssignerRegularity regularity,
			int regular,
			int index,
			int? initialValue,
			LedColourType baseColour = LedColourType.Green,
			IReadOnlyList<string> legends = null) :
				this(
				name,
				regularity,
				regular,
				index,
				new NullableIntValueEventArgs(initialValue),
				baseColour,
				legends)
		{
		}

		/// <summary>
		/// Sends the new nullableInt value to the displays.
		/// </summary>
		/// <param name="newValue">The new value.</param>
		public void SendValue(NullableIntValueEventArgs newValue)
		{
			// The value is forwarded as given, so a null inside the args reaches the displays as
			// the nullable "no value" state.
			SendToDisplays(newValue);
		}

		/// <summary>
		/// Sends the new value to the displays.
		/// </summary>
		/// <param name="newValue">The new value.</param>
		public void SendValue(int? newValue)
		{
			// A null int becomes an args object holding null, never a null args object.
			SendValue(new NullableIntValueEventArgs(newValue));
		}
	}
}
