using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This provides an object that represents a readonly real function.
	/// </summary>
	public class ReadonlyRealAssignerFunction: RealAssignerFunction
	{
		/// <summary>
		/// Constructor
		/// </summary>.
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function withing the regular.</param>
		/// <param name="displayAs">The type of display this function is to be displayed on.</param>
		/// <param name="initialValue">The initial value of the function.</param>
		/// <param name="minValue">Minimum possible value for this function.</param>
		/// <param name="maxValue">Maximum possible value for this function.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays. This allows this function to act as parameter for another function that modifies this function's input and output</param>
		/// <param name="inverted">If set to true, input is inverted from the standard interpretation of the input value.</param>
		public ReadonlyRealAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, double initialValue, double minValue, double maxValue, 
			string[] legends = null, bool inverted = false) : 
				base(name, regularity, regular, index, displayAs, initialValue, minValue, maxValue, 
					double.NaN, double.NaN, double.NaN, double.NaN, InputValidity.InputNotRequired, DisplayUnits.NoUnits, LedColourType.Green, inverted)
		{
			// Legends are optional. NaN is passed for both acceleration bounds and both scaled
			// limits, so there is no acceleration, and the scaled range falls back to the min and
			// max.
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
		public void SendValue(double newValue)
		{
			// The value is not clamped here; it is sent to the displays as given.
			SendToDisplays(RealValueEventArgs.GetRealValueEventArgs(newValue));
		}
	}
}
