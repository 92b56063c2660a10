using PRIRORA.CyrefenProperties;
using PRIRORA.NetworkTypes;

namespace PRIRORA.CyrefenViewModel
{
	/// <summary>
	/// A viewmodel for a switch with an LED: the remote side presses and releases it, and sees the
	/// LED state its function displays.
	/// </summary>
	public class CyrefenSwitchLedAssignerControlViewModel : CyrefenAssignerControlViewModel
	{
		public CyrefenProperty<LedStatus> LedStatus { get; }

		public CyrefenSwitchLedAssignerControlViewModel()
		{
			AddProperty(LedStatus = new CyrefenProperty<LedStatus>(), nameof(LedStatus));

			AddAction(SendPress, nameof(SendPress));
			AddAction(SendRelease, nameof(SendRelease));
		}

		public void SendPress()
		{
			EventAssignerControl?.Send(SwitchValueEventArgs.Press);
		}

		public void SendRelease()
		{
			EventAssignerControl?.Send(SwitchValueEventArgs.Release);
		}

		protected override void HandleDisplay(ValueEventArgs valueEventArgs)
		{
			if (valueEventArgs is LedValueEventArgs ledValueEventArgs)
			{
				LedStatus.SetValue(ledValueEventArgs.LedStatus, true);
			}
		}
	}
}
