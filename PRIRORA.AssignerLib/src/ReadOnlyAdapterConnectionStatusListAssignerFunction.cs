using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This provides an object that can produce an adapter connection status list display.
	/// </summary>
	public class ReadOnlyAdapterConnectionStatusListAssignerFunction : AssignerFunction
	{
		/// <summary>
		/// Constructor
		/// </summary>.
		/// <param name="functionId">The functionId for the new function.</param>
		/// <param name="initialValue">The initial value of the function.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		public ReadOnlyAdapterConnectionStatusListAssignerFunction(FunctionId functionId, AdaptersConnectionStatusListValueEventArgs initialValue = null, string[] legends = null):
			base(functionId, DisplayAs.StringListDisplay, initialValue, InputValidity.InputNotRequired, OutputValidity.Validated, DisplayUnits.NoUnits)
		{
			// Legends are added only when given; with no legends the function still displays its
			// list.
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
		public ReadOnlyAdapterConnectionStatusListAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, AdaptersConnectionStatusListValueEventArgs initialValue = null, string[] legends = null) :
			this(new FunctionId(name, regularity, regular, index), initialValue, legends)
		{
		}

		/// <summary>
		/// This gets the inputs from the serial receiver layer passed via the assigner layer and sends an event to all assignments
		/// that use this function as an input
		/// This function is read only and so should never receive input
		/// </summary>
		protected internal override void Input(ValueEventArgs e)
		{
			// None Expected.
		}

		/// <summary>
		/// Send a new connection status list to all displays.
		/// </summary>
		/// <param name="newConnectionStatusList">The new connection status list to send.</param>
		public void SendValue(List<AdapterConnectionStatusLedValueEventArgs> newConnectionStatusList)
		{
			// A new args object is built for each send, so later changes to the caller's list are
			// not part of this call.
			SendToDisplays(new AdaptersConnectionStatusListValueEventArgs(newConnectionStatusList));
		}
	}
}
