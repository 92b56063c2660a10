/*
 * Mirrors a boolean assigner control. Display events from the control update BoolValue, and a set
 * request on BoolValue is sent to the control as bool value event args.
 */
using PRIRORA.CyrefenProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.CyrefenViewModel
{
	/// <summary>
	/// A viewmodel for CyrefenBoolAssignerControl.
	/// </summary>
	public class CyrefenBoolAssignerControlViewModel : CyrefenAssignerControlViewModel
	{
		public CyrefenProperty<bool> BoolValue { get; }

		public CyrefenBoolAssignerControlViewModel()
		{
			AddProperty(BoolValue = new CyrefenProperty<bool>(), nameof(BoolValue));
			BoolValue.RequestSetDelegate += RequestSetValue;
		}

		public void RequestSetValue(bool newBoolValue)
		{
			// Does nothing before BuildAssignerControl or after DestroyAssignerControl.
			EventAssignerControl?.Send(BoolValueEventArgs.GetBoolValueEventArgs(newBoolValue));
		}

		protected override void HandleDisplay(ValueEventArgs valueEventArgs)
		{
			//Cast it to type
			if (valueEventArgs is BoolValueEventArgs boolValueEventArgs)
			{
				BoolValue.SetValue(boolValueEventArgs.BoolValue, true);
			}
		}

		protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
		{
		}
	}
}
