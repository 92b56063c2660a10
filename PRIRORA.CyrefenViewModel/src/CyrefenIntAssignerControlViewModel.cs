/*
 * Mirrors an integer assigner control. Int prepare events set the MinVal and MaxVal travel range,
 * and display events set IntValue. A set request on IntValue is sent to the control as int value
 * event args.
 */
using PRIRORA.CyrefenProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.CyrefenViewModel
{
	/// <summary>
	/// A viewmodel for CyrefenIntAssignerControl.
	/// </summary>
	public class CyrefenIntAssignerControlViewModel : CyrefenAssignerControlViewModel
	{
		public CyrefenProperty<int> IntValue { get; }
		public CyrefenProperty<int> MinVal { get; }
		public CyrefenProperty<int> MaxVal { get; }

		public CyrefenIntAssignerControlViewModel()
		{
			AddProperty(IntValue = new CyrefenProperty<int>(), nameof(IntValue));
			IntValue.RequestSetDelegate += RequestSetValue;
			AddProperty(MinVal = new CyrefenProperty<int>(), nameof(MinVal));
			AddProperty(MaxVal = new CyrefenProperty<int>(), nameof(MaxVal));
		}

		public void RequestSetValue(int newIntValue)
		{
			// Does nothing before BuildAssignerControl or after DestroyAssignerControl.
			EventAssignerControl?.Send(new IntValueEventArgs(newIntValue));
		}

		protected override void HandleDisplay(ValueEventArgs valueEventArgs)
		{
			//Cast it to type
			if (valueEventArgs is IntValueEventArgs intValueEventArgs)
			{
				IntValue.SetValue(intValueEventArgs.IntValue, true);
			}
		}

		protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
		{
			//Cast it to type
			if (prepareEventArgs is IntPrepareEventArgs intPrepareEventArgs)
			{
				MinVal.SetValue(intPrepareEventArgs.TravelMin, true);
				MaxVal.SetValue(intPrepareEventArgs.TravelMax, true);
			}
		}
	}
}
