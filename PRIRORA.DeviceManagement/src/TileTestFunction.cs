using System.Diagnostics;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen;

namespace PRIRORA.DeviceManagement
{
	public abstract class TileTestFunction : AssignerFunction
	{
		/// <summary>
		/// A red LED is used for on in pass/fail modes; UpdateSoakColour can light the same LEDs in
		/// another colour.
		/// </summary>
		protected static readonly ValueEventArgs LedArgsOn = LedValueEventArgs.Create(LedStatus.On, LedColourType.Red);
		protected static readonly ValueEventArgs LedArgsOff = LedValueEventArgs.Off;
		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(TileTestFunction), SourceLevels.Warning);
		protected static readonly SeverityTraceSource s_testModeTrace = new SeverityTraceSource($"{nameof(TileTestFunction)}.{nameof(TestMode)}", SourceLevels.Warning);

		/// <summary>
		/// Get/set the current mode of the test functionality.
		/// </summary>
		/// <param name="mode">The test mode to be set.</param>
		public virtual TileTestModeType TestMode
		{
			get => m_testMode;
			set
			{
				m_testMode = value;
				Init();
			}
		}

		/// <summary>
		/// Construct a TileTestFunction.
		/// </summary>
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The assigner regularity of the function..</param>
		/// <param name="regular">The assigner regular value of the function.</param>
		/// <param name="index">The assigner index value of the function..</param>
		protected TileTestFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, ValueEventArgs initialValue = null)
			: base(name, regularity, regular, index, displayAs: displayAs, initialValue: initialValue, inputValid: InputValidity.ReadWrite, outputValid: OutputValidity.ReadWrite, displayUnits: DisplayUnits.Default, baseColour: LedColourType.Default) { }

		/// <summary>
		/// Update soak leds with new colour
		/// </summary>
		/// <param name="colour">The new colour of the soak leds</param>
		public virtual void UpdateSoakColour(LedColourType colour)
		{
			SendToDisplays(LedValueEventArgs.Create(LedStatus.On, colour));
		}

		/// <summary>
		/// Initialize TileTestFunction before test modes.
		/// </summary>
		internal abstract void Init();
		private TileTestModeType m_testMode;
	}
}
