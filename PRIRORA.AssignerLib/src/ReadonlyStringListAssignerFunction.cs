using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This provides an object that can produce a string list display.
	/// </summary>
	public class ReadonlyStringListAssignerFunction : AssignerFunction
	{
		/// <summary>
		/// Constructor
		/// </summary>.
		/// <param name="functionId">The functionId for the new function.</param>
		/// <param name="initialValue">The initial value of the function.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		public ReadonlyStringListAssignerFunction(FunctionId functionId, StringListValueEventArgs initialValue = null, string[] legends = null):
			base(functionId, DisplayAs.StringListDisplay, initialValue, InputValidity.InputNotRequired, OutputValidity.Validated, DisplayUnits.NoUnits)
		{
			// Legends are optional; a null array adds nothing.
			if (null != legends)
				AddLegends(legends);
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
		public ReadonlyStringListAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, StringListValueEventArgs initialValue = null, string[] legends = null) :
			this(new FunctionId(name, regularity, regular, index), initialValue, legends)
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
		/// Send a new string list to all displays.
		/// </summary>
		/// <param name="newStringList">The new string list to send.</param>
		public void SendValue(List<string> newStringList)
		{
			// A new args object is built for each send, so later changes to the caller's list are
			// not part of this call.
			SendToDisplays(new StringListValueEventArgs(newStringList));
		}
	}
}
