using System.Diagnostics;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen;

namespace PRIRORA.DeviceManagement
{
	public class TestPushSwitchFunction : TileTestFunction
	{
		/// <summary>
		/// Construct a TestPushSwitchFunction.
		/// </summary>
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The assigner regularity of the function..</param>
		/// <param name="regular">The assigner regular value of the function.</param>
		/// <param name="index">The assigner index value of the function..</param>
		public TestPushSwitchFunction(string name, AssignerRegularity regularity, int regular, int index)
			: base(name, regularity, regular, index, DisplayAs.LED) { }

		/// <summary>
		/// What it says on the tin. Initialise TestPushSwitchFunction. Start pass/fail test
		/// modes with leds off and Soak with leds on.
		/// </summary>
		internal override void Init()
		{
			// TestMode's setter calls Init, so this runs on every mode change and resets the LED
			// to the mode's starting state. Any mode not listed leaves m_on as it was but still
			// resends it.
			switch (TestMode)
			{
				case TileTestModeType.Button:				// Always starts with red LED off for pass/fail test
				case TileTestModeType.None:					// Always starts with red LED off for pass/fail test
				case TileTestModeType.ButtonSequential:
					m_on = false;
					break;
				case TileTestModeType.Soak:
					m_on = true;							// Always starts with red LED on for soak test
					break;
			}
			// The state is sent even when unchanged so the display matches m_on after a mode
			// switch.
			SendArgs(m_on);
		}

		protected internal override void Input(ValueEventArgs e)
		{
			if (!(e is SwitchValueEventArgs sw))
			{
				return;					// Ignore other events
			}
			switch (TestMode)
			{
				case TileTestModeType.Button:
					// Handle switch state here.
					// Send Led state up to FPGA.
					// Send LED state back to switch
					bool on = m_on;
					// Any other switch value leaves the state unchanged, so nothing is sent.
					switch (sw.SwitchValue)
					{
						case SwitchEventType.ButtonPressed:
							on = !on;
							break;
						case SwitchEventType.SetToNormallyClosed:
							on = true;
							break;
						case SwitchEventType.SetToNormallyOpen:
							on = false;
							break;
					}
					// Sends and traces only on a real change, so repeated normally-open reports
					// don't resend the same LED state.
					if (on != m_on)
					{
						s_testModeTrace.TraceEvent(TraceEventType.Information, $"{nameof(TestPushSwitchFunction)}.{nameof(Input)}: Set state of {Name} to {on} in {TestMode} from {sw.SwitchValue}");
						m_on = on;
						SendArgs(m_on);
					}
					break;
				// In soak mode the LED only goes off; m_on is left unchanged, so the next Init
				// with Soak turns it back on.
				case TileTestModeType.Soak:
					// For soak mode, toggle LED only when received switch ON
					if (sw.SwitchValue == SwitchEventType.SetToNormallyClosed || sw.SwitchValue == SwitchEventType.ButtonPressed)
					{
						s_testModeTrace.TraceEvent(TraceEventType.Information, $"TestPushSwitchFunctio.{nameof(Input)}: Set state of {Name} to {false} in {TestMode}");
						SendArgs(false);
					}
					break;
				default:
					// no test mode - do nothing (test components are not configured)
					break;
			}
		}

		/// <summary>
		/// Virtual and internal so the extra-LED subclass can drive each of its child functions
		/// directly.
		/// </summary>
		internal virtual void SendArgs(bool on)
		{
			SendToDisplays(on ? LedArgsOn : LedArgsOff);
		}

		/// <summary>
		/// Tracks the LED state for Button mode only; soak presses never change it.
		/// </summary>
		private bool m_on;
	}
}
