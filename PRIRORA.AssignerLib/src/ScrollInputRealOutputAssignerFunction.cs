using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Ranges;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
	/// <summary>
	/// This provides an object that accepts scroll action on its input and displays a real value on its output
	/// according to the scrolling action.
	/// </summary>
	public class ScrollInputRealOutputAssignerFunction: RealAssignerFunction
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ScrollInputRealOutputAssignerFunction", SourceLevels.Warning);
		private double m_currentValue;
		/// <summary>
		/// Constructor
		/// </summary>.
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of the function.</param>
		/// <param name="regular">The number of the regular.</param>
		/// <param name="index">The index of this function within the regular.</param>
		/// <param name="displayAs">The type of display this function is to be displayed on.</param>
		/// <param name="initialValue">The initial value of the function.</param>
		/// <param name="minValue">Minimum possible value for this function.</param>
		/// <param name="maxValue">Maximum possible value for this function.</param>
		/// <param name="legends">An optional array of legend strings for multi-function displays. This allows this function to act as parameter for another function that modifies this function's input and output</param>
		public ScrollInputRealOutputAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, double initialValue, double minValue, double maxValue,
			string[] legends = null) :
				base(name, regularity, regular, index, displayAs, initialValue, minValue, maxValue)
		{
			m_currentValue = initialValue;
			if (null != legends)
				AddLegends(legends);
		}

		/// <summary>
		/// This gets the inputs from the serial receiver layer passed via the assigner layer and sends an event to all assignments
		/// that use this function as an input
		/// </summary>
		protected internal override void Input(ValueEventArgs e)
		{
			// Only scroll args can move the value; any other args are traced and ignored, leaving
			// the value as it was.
			if (!(e is ScrollValueEventArgs scrollEvent))
			{
				s_trace.TraceEvent(
					TraceEventType.Warning, 
					0, 
					$"Input received unexpected args {e}. Expected ScrollValueEventArgs args");
				return;
			}
			// Scroll values are relative steps. For example, a value of 9.5 with a step of +1 and
			// a max of 10 gives 10.5, which is then limited to 10.
			double newValue = m_currentValue + scrollEvent.ScrollValue;
			// The value is clamped on every step, so overshooting an end does not store up travel
			// beyond it.
			m_currentValue = newValue.RangeLimit(MinValue, MaxValue);
			// Now send it to the displays.
			SendToDisplays(RealValueEventArgs.GetRealValueEventArgs(m_currentValue));
		}

		/// <summary>
		/// This is typically called when a function has had its min max attributes changed and wants to inform the assignments
		/// that use it about it.
		/// </summary>
		public void UpdateValueAndMinMax(int newValue, double min, double max)
		{
			// The new value is clamped to the new limits, not the old ones, before it is shown.
			m_currentValue = newValue;
			if (m_currentValue < min)
				m_currentValue = min;
			if (m_currentValue > max)
				m_currentValue = max;
			SendToDisplays(RealValueEventArgs.GetRealValueEventArgs(m_currentValue));
			// The clamped value is sent before the new limits are prepared, so the displays get a
			// value in range first.
			UpdateMinMax(min, max);
		}

		/// <summary>
		/// Overrides the base class and specialises the collation based on the contents of the class.
		/// </summary>
		protected override void CollatePrepareData ()
		{
			// The scroll-specific data is made here before the base runs, so the base reuses it
			// and does not make plain real data instead.
			var data = PrepareData as SendScrollReceiveRealPrepareEventArgs;	
			if (null == data)
			{
				data = new SendScrollReceiveRealPrepareEventArgs();
				PrepareData = data;
			}
			base.CollatePrepareData();
		}
	}
}
