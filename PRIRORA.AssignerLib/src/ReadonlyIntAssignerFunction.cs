using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This provides an object that represents a readonly int function.
	/// </summary>
	public class ReadonlyIntAssignerFunction: DisableableAssignerFunction
	{
		/// <summary>
		/// Constructor
		/// </summary>.
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function withing the regular.</param>
		/// <param name="initialValue">The initial value of the function.</param>
		/// <param name="baseColour">The base colour to use when lit. Default is green.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays. This allows this function to act as parameter for another function that modifies this function's input and output</param>
		public ReadonlyIntAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, int initialValue, LedColourType baseColour = LedColourType.Green, string[] legends = null):
			base(name, regularity, regular, index, DisplayAs.IntDisplay, new IntValueEventArgs(initialValue), InputValidity.InputNotRequired, OutputValidity.Validated, DisplayUnits.NoUnits, baseColour)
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
		/// Send the new int value to the displays.
		/// </summary>
		/// <param name="newValue">The new int value.</param>
		public void SendValue(int newValue)
		{
			// Each update sends a new args object carrying the given int.
			SendToDisplays(new IntValueEventArgs(newValue));
		}
	}
}
