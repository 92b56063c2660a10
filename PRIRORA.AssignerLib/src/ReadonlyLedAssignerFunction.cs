using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This provides an object that represents a led display only.
	/// </summary>
	public class ReadonlyLedAssignerFunction : DisableableAssignerFunction
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="functionId">The functionId for the new function.</param>
		/// <param name="initialValue">The initial value of the readonly LED.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		/// <param name="baseColour">The base colour to use when lit. Default is green.</param>
		public ReadonlyLedAssignerFunction(FunctionId functionId, LedValueEventArgs initialValue, string[] legends = null, LedColourType baseColour = LedColourType.Green):
			base(functionId, DisplayAs.LedDisplay, initialValue, InputValidity.InputNotRequired, OutputValidity.Validated, DisplayUnits.NoUnits, baseColour)
		{
			// Legends are optional; a null array adds nothing. The other three constructors all
			// end up here.
			if (null != legends)
				AddLegends(legends);
		}

		/// <summary>
		/// Constructor
		/// </summary>.
		/// <param name="functionId">The functionId for the new function.</param>
		/// <param name="initialValue">The initial value of the function represented as an LedStatus stored in an LedValueEventArgs at instantiation.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		/// <param name="baseColour">The base colour to use when lit. Default is green.</param>
		public ReadonlyLedAssignerFunction(FunctionId functionId, LedStatus initialValue = LedStatus.Off, string[] legends = null, LedColourType baseColour = LedColourType.Green):
			this(functionId, initialValue.ToLedValueEventArgs(), legends, baseColour)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>.
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function within the regular.</param>
		/// <param name="initialValue">The initial value of the function.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		/// <param name="baseColour">The base colour to use when lit. Default is green.</param>
		public ReadonlyLedAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, LedValueEventArgs initialValue, 
			string[] legends = null, LedColourType baseColour = LedColourType.Green) :
				this(new FunctionId(name, regularity, regular, index), initialValue, legends, baseColour)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>.
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function within the regular.</param>
		/// <param name="initialValue">This is the initial status value for the readonly LED in LedStatus.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays.
		/// This allows this function to act as parameter for another function that modifies this function's input and output</param>
		/// <param name="baseColour">The base colour to use when lit. Default is green.</param>
		public ReadonlyLedAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, LedStatus initialValue = LedStatus.Off, 
			string[] legends = null, LedColourType baseColour = LedColourType.Green) :
				this(new FunctionId(name, regularity, regular, index), initialValue, legends, baseColour)
		{
		}




		/// <summary>
		/// Function that does not support Incoming messages.
		/// </summary>
		protected internal override void Input(ValueEventArgs e)
		{
			// No inputs for readonly LEDs
		}

		/// <summary>
		///  Send ledStatus to the GUI
		/// </summary>
		/// <param name="ledStatus">The new value for the readonly led.</param>
		public void SendLedStatusToDisplays(LedStatus ledStatus)
		{
			// The status is wrapped in LED args before sending, the same conversion the LedStatus
			// constructors use for the initial value.
			SendToDisplays(ledStatus.ToLedValueEventArgs());
		}

		/// <summary>
		///  Send ledValue to the GUI
		/// </summary>
		/// <param name="ledValue">The new value for the readonly LED.</param>
		public void SendLedValueToDisplays(LedValueEventArgs ledValue)
		{
			// The args are sent as given, for callers that already hold LED args, for example with
			// a colour set.
			SendToDisplays(ledValue);
		}
	}
}
