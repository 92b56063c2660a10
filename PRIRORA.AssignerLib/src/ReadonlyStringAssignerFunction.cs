using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This provides an object that can be used to display a text string.
	/// </summary>
	public class ReadonlyStringAssignerFunction: DisableableAssignerFunction
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function withing the regular.</param>
		/// <param name="initialTextValue">The initial value of the function.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		public ReadonlyStringAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, TextValueEventArgs initialTextValue, IReadOnlyList<string> legends = null):
			base(name, regularity, regular, index, DisplayAs.TextDisplay, initialTextValue, InputValidity.InputNotRequired, OutputValidity.Validated, DisplayUnits.NoUnits)
		{
			if (null != legends)
				AddLegends(legends);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function withing the regular.</param>
		/// <param name="initialString">The initial value of the function as a string.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		public ReadonlyStringAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string initialString, IReadOnlyList<string> legends = null) :
			this(name, regularity, regular, index, new TextValueEventArgs(initialString), legends)
		{
		}

		/// <summary>
		/// This shouldn't get called for read only functions.
		/// </summary>
		protected internal override void Input(ValueEventArgs e)
		{
			// Ignore
		}

		/// <summary>
		/// Send the new value to the displays.
		/// </summary>
		/// <param name="newTextValue">The new value to send as a TextValueEventArgs object.</param>
		public void SendValue(TextValueEventArgs newTextValue)
		{
			SendToDisplays(newTextValue);
		}

		/// <summary>
		/// Send the new value to the displays.
		/// </summary>
		/// <param name="newString">The new value to send as a string.</param>
		public void SendValue(string newString)
		{
			SendValue(new TextValueEventArgs(newString));
		}
	}
}
