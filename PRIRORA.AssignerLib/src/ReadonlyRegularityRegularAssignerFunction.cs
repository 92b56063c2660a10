using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This is a readonly regularity-regular holding function; mostly used to
	/// display which function/regularity is currently selected (configured) from a
	/// select list or selectable LED display.
	/// </summary>
	public class ReadonlyRegularityRegularAssignerFunction : DisableableAssignerFunction
	{
		/// <summary>
		/// Constructor
		/// </summary>.
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function withing the regular.</param>
		/// <param name="initialValue">The initial (not set) value of the function.</param>
		/// <param name="baseColour">The base colour to use when lit. Default is green.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays. This allows this function to act as parameter for another function that modifies this function's input and output</param>
		public ReadonlyRegularityRegularAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, RegularityRegularValueEventArgs initialValue = null, 
			LedColourType baseColour = LedColourType.Green, string[] legends = null) :
			base(name, regularity, regular, index, DisplayAs.RegularityRegularDisplay, initialValue ?? RegularityRegularValueEventArgs.NotSet,
					InputValidity.InputNotRequired, OutputValidity.Validated, DisplayUnits.NoUnits, baseColour)
		{
			// Legends are optional. A null initial value was replaced above with NotSet, so the
			// display starts in the not-set state.
			if (null != legends)
				AddLegends(legends);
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
		/// <param name="newValue">The new value.</param>
		public void SendValue(RegularityRegularValueEventArgs newValue)
		{
			// The args are forwarded as given; only the constructor turns null into NotSet.
			SendToDisplays(newValue);
		}

		/// <summary>
		/// Send the new value to the displays.
		/// </summary>
		/// <param name="regularity">The regularity.</param>
		/// <param name="regular">The regular.</param>
		public void SendValue(AssignerRegularity regularity, int regular)
		{
			// Wraps the pair in new args so callers need not build them.
			SendToDisplays(new RegularityRegularValueEventArgs(regularity, regular));
		}
	}
}
