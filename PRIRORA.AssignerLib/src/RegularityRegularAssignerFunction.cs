using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This is a regularity-regular holding function; mostly used to
	/// select a function/regularity to configure from a selector list
	/// or selectable LED display.
	/// </summary>
	public abstract class RegularityRegularAssignerFunction: DisableableAssignerFunction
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
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		protected RegularityRegularAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, RegularityRegularValueEventArgs initialValue = null,
			LedColourType baseColour = LedColourType.Green, string[] legends = null) :
				base(name, regularity, regular, index, DisplayAs.RegularityRegularDisplay, initialValue ?? RegularityRegularValueEventArgs.NotSet,
					InputValidity.Validated, OutputValidity.Validated, DisplayUnits.NoUnits, baseColour)
		{
			if (null != legends)
				AddLegends(legends);
		}

		/// <summary>
		/// Send the new value to the displays.
		/// </summary>
		/// <param name="newValue">The new value.</param>
		public void SendValue(RegularityRegularValueEventArgs newValue)
		{
			SendToDisplays(newValue);
		}

		/// <summary>
		/// Send the new value to the displays.
		/// </summary>
		/// <param name="regularity">The regularity.</param>
		/// <param name="regular">The regular.</param>
		public void SendValue(AssignerRegularity regularity, int regular)
		{
			SendToDisplays(new RegularityRegularValueEventArgs(regularity, regular));
		}
	}
}
