using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This is a readonly boolean function that will just display its get value as given.
	/// </summary>
	public class ReadonlyBoolAssignerFunction: DisableableAssignerFunction
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function withing the regular.</param>
		/// <param name="initialValue">The initial value of the function.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		public ReadonlyBoolAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, BoolValueEventArgs initialValue, string[] legends = null) :
			base(name, regularity, regular, index, DisplayAs.LedDisplay, initialValue, InputValidity.InputNotRequired, OutputValidity.Validated, DisplayUnits.NoUnits)
		{
			// Legends are optional; a null array adds nothing.
			if (null != legends)
				AddLegends(legends);
		}

		/// <summary>
		/// This should never get called
		/// </summary>
		protected internal override void Input(ValueEventArgs e)
		{
			// Input is marked not required, so any input reaching this function counts as a wiring
			// error and is asserted on, not quietly ignored.
			PriroraAssert.Assert(false, "ReadonlyBoolAssignerFunction received unexpected input.");
		}

		/// <summary>
		/// Send the new bool value to the displays.
		/// </summary>
		/// <param name="state">The new bool state.</param>
		public void SendValue(bool state)
		{
			// The shared True and False instances are sent, so no new args object is made per
			// update.
			SendToDisplays(state ? BoolValueEventArgs.True : BoolValueEventArgs.False);
		}
	}
}
