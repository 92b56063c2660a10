using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This is a readonly int list function that will just display its get value as given.
	/// </summary>
	public class ReadonlyIntListAssignerFunction: DisableableAssignerFunction
	{
		/// <summary>
		/// One shared empty list is used whenever no list is given, so a null list is shown as
		/// empty and never reaches the displays as null.
		/// </summary>
		private static readonly IntListValueEventArgs s_emptyListValue = new IntListValueEventArgs(new List<int>());

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function withing the regular.</param>
		/// <param name="initialValue">The initial value of the function.
		/// If not specified (or null) the initial value will be an empty list.</param>
		/// <param name="baseColour">The base colour to use when lit. Default is green.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		public ReadonlyIntListAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, List<int> initialValue,
			LedColourType baseColour = LedColourType.Green, string[] legends = null) :
				base(name, regularity, regular, index, DisplayAs.IntListDisplay, 
					initialValue != null ? new IntListValueEventArgs(initialValue) : s_emptyListValue,
					InputValidity.InputNotRequired, OutputValidity.Validated, DisplayUnits.NoUnits, baseColour)
		{
			// Legends are optional; a null array adds nothing.
			if (null != legends)
				AddLegends(legends);
		}

		/// <summary>
		/// This shouldn't get called for read only functions.
		/// </summary>
		protected internal override void  Input(ValueEventArgs e)
		{
			// Ignore
		}

		/// <summary>
		/// Send a new Int List to the displays.
		/// </summary>
		/// <param name="newValue">The new list of ints to send.</param>
		public void SendValue(List<int> newValue)
		{
			// A null list is shown as an empty list, the same as at construction.
			SendToDisplays(newValue != null ? new IntListValueEventArgs(newValue) : s_emptyListValue);
		}
	}
}
