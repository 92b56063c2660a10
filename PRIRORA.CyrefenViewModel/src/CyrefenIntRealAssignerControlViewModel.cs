/*
 * Mirrors a real-valued assigner control through integer properties. Requests on IntValue are sent
 * as real value event args, and display events read the value back as an int. Prepare events set
 * the travel range converted to int.
 */
using System;
using PRIRORA.CyrefenProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.CyrefenViewModel
{
	/// <summary>
	/// A viewmodel for CyrefenIntRealAssignerControl.
	/// </summary>
	public class CyrefenIntRealAssignerControlViewModel : CyrefenAssignerControlViewModel
	{
		public CyrefenProperty<int> IntValue { get; }
		public CyrefenProperty<int> MinVal { get; }
		public CyrefenProperty<int> MaxVal { get; }

		public CyrefenIntRealAssignerControlViewModel()
		{
			AddProperty(IntValue = new CyrefenProperty<int>(), nameof(IntValue));
			IntValue.RequestSetDelegate += RequestSetValue;
			AddProperty(MinVal = new CyrefenProperty<int>(), nameof(MinVal));
			AddProperty(MaxVal = new CyrefenProperty<int>(), nameof(MaxVal));
		}

		public void RequestSetValue(int newIntValue)
		{
			EventAssignerControl?.Send(new RealValueEventArgs(newIntValue));
		}

		protected override void HandleDisplay(ValueEventArgs valueEventArgs)
		{
			//Cast it to type
			if (valueEventArgs is RealValueEventArgs realValueEventArgs)
			{
				IntValue.SetValue(realValueEventArgs.RealValueAsInt, true);
			}
		}

		protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
		{
			//Cast it to type
			if (prepareEventArgs is RealPrepareEventArgs realPrepareEventArgs)
			{
				// For floating-point limits, Convert.ToInt32 rounds half to even rather than
				// truncating, so 2.5 gives 2 and 3.5 gives 4. Values outside the int range throw
				// OverflowException.
				MinVal.SetValue(Convert.ToInt32(realPrepareEventArgs.TravelMin), true);
				MaxVal.SetValue(Convert.ToInt32(realPrepareEventArgs.TravelMax), true);
			}
		}
	}
}
