using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This provides an object that represents a readonly nullable int function.
	/// </summary>
	public class ReadonlyNullableIntAssignerFunction: DisableableAssignerFunction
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
		public ReadonlyNullableIntAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, int? initialValue, LedColourType baseColour = LedColourType.Green):
			base(name, regularity, regular, index, DisplayAs.NullableIntDisplay, new NullableIntValueEventArgs(initialValue), InputValidity.InputNotRequired, OutputValidity.Validated, DisplayUnits.NoUnits, baseColour)
		{
		}

		/// <summary>
		/// This shouldn't get called for read only functions.
		/// </summary>
		protected internal override void  Input(ValueEventArgs e)
		{
			// Ignore
		}

		/// <summary>
		/// Send the new value to the displays.
		/// </summary>
		/// <param name="newValue">The new value.</param>
		public void SendValue(int? newValue)
		{
			// A null int is sent as an args object holding null, which the displays show as the
			// nullable "no value" state.
			SendToDisplays(new NullableIntValueEventArgs(newValue));
		}
	}
}
