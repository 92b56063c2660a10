using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.DeviceManagement.IO
{
	/// <summary>
	/// Filters footswitch inputs as per RFT, which is then passed through to a switch consumer.
	/// 
	/// From "FPGA DAC Test - User Manual":
	/// The footswitch input should respond as follows:
	///   - NO Switch: Status pass (green LED), status not present (LED off)
	///   - NO Switch, no response: Status failed (red LED)
	///   - NC Switch released: Status normal (green LED illuminated)
	///   - NC Switch pressed: Status pass (LED off)
	///   - NC Switch pressed, no release: Status not present (red LED illuminated)
	///   
	/// To ensure a non-present status is key to avoid reporting an NC device in the NO
	/// button input of an RFT DAC test, the status is reported as per which button was pressed
	/// and only a mono, presence-detect jack is passed through (as the pressed button coupler
	/// detects that).
	/// </summary>
	public class FootswitchInput : IReportsTileInput, IHandlesTileInput
	{
		/// <summary>
		/// FootswitchInput constructor.
		/// </summary>
		/// <param name="switchTileInput">The tile input that is intended to report the generic footswitch inputs</param>
		/// <param name="switchDiagLabel">Label used for debug reporting, typically N/C or N/O</param>
		public FootswitchInput(TileInput switchTileInput, string switchDiagLabel)
		{
			// A new instance needs one event to detect the switch type and a release before
			// presses are passed on.
			m_receivedInput = false;
			m_receivedSwitchRelease = false;
			m_switchDiagLabel = switchDiagLabel;

			// Registers itself as the handler of the given tile input, so that input's events
			// arrive here before being filtered.
			switchTileInput.SetTileInputHandler(this);
		}

		void IReportsTileInput.SetTileInputHandler(IHandlesTileInput handler)
		{
			m_tileInputHandler = handler;
		}

		void IHandlesTileInput.HandleEvent(int switchState)
		{
			// The first event after start or reconnection only reports the switch type and is
			// never passed on.
			if (!m_receivedInput)
			{
				s_trace.TraceEvent(TraceEventType.Information, "{0} detected as {1}", m_switchDiagLabel, switchState == 0 ? "normally-closed switch (or not present with mono jack in other socket)" : "not present (or unsupported normally-open switch)");
				m_receivedInput = true;
			}
			else if (!m_receivedSwitchRelease && switchState != 0)
			{
				// To avoid, for instance, Polarity ABswitch being held down whilst the tile application starts and tries to
				// set the pass/not-present status. The tile would otherwise think they have inadvertently set the polarity status
				// for the second socket.
				s_trace.TraceEvent(TraceEventType.Verbose, "{0}: Ignoring initial press as no previous release has been received", m_switchDiagLabel);
			}
			else
			{
				s_trace.TraceEvent(TraceEventType.Verbose, "{0}: Passing on footswitch input {1}", m_switchDiagLabel, switchState);
				m_tileInputHandler?.HandleEvent(switchState);
			}

			// A tile has been connected, and at least one (repeated) release event is required
			// before indicated normal state.
			// This is a conservative approach, as some switches that are pressed when powered off i.e. set to their
			// normal state will not report any change in state when power is applied due to electrical debounce. However,
			// they do report when a switch is actually pressed.
			m_receivedSwitchRelease |= switchState == 0;
		}

		/// <summary>
		/// Call this on each tile connection; it restarts both the detection step and the release
		/// requirement.
		/// </summary>
		public void InitOnTileConnection()
		{
			s_trace.TraceEvent(TraceEventType.Verbose, "{0}: Resetting footswitch on tile connection", m_switchDiagLabel);
			// Require at least one footswitch release after tile connection
			// to register a footswitch yet avoid reporting spurious switch presses
			// that may, for instance, cause a polarity error to be reported even
			// though a polarity switch is not held down.
			m_receivedSwitchRelease = false;
			m_receivedInput = false;
		}

		IHandlesTileInput m_tileInputHandler;
		private readonly string m_switchDiagLabel;
		private bool m_receivedSwitchRelease;
		private bool m_receivedInput;

		/// <summary>
		/// Defaults to Information, so the Verbose per-event traces are not shown unless the level
		/// is raised.
		/// </summary>
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(FootswitchInput), SourceLevels.Information);
	}
}
