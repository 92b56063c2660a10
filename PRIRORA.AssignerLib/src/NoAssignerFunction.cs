using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// Placeholder for a slot with no function; it takes no input and needs no output, so displays
	/// bound to it have nothing to show.
	/// </summary>
	internal class NoAssignerFunction: AssignerFunction
	{
		internal NoAssignerFunction():
			base(CommonFunctionIds.NoFunctionId, DisplayAs.None, null, InputValidity.InputNotRequired, OutputValidity.OutputNotRequired, DisplayUnits.NoUnits)
		{
		}

		/// <summary>
		/// This gets the inputs from the serial receiver layer passed via the assigner layer and sends an event to all assignments
		/// that use this function as an input
		/// Because this function has no function ID, it will never have an input connected to it and so should never be called. 
		/// </summary>
		protected internal override void Input(ValueEventArgs e)
		{
			// No Id so no inputs.
		}

		/// <summary>
		/// Collates the prepare data and then resets the touch.
		/// </summary>
		protected override void CollatePrepareData()
		{
			base.CollatePrepareData();
			// The touch state is reset after the base collation so that it acts on the data just
			// built rather than on data the base would overwrite.
			ResetTouch(PrepareData);
		}
	}
}
