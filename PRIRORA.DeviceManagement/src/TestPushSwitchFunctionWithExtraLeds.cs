/*
 * Push-switch test function that drives its own LED plus one child TestPushSwitchFunction per
 * extra LED, and steps through them on each button press. Test mode and soak colour changes are
 * passed on to every child. Init resets the step before reinitialising the main LED and the
 * children.
 */
using System.Collections.Generic;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
	public class TestPushSwitchFunctionWithExtraLeds : TestPushSwitchFunction
	{
		public TestPushSwitchFunctionWithExtraLeds(string name, AssignerRegularity regularity, int regular, int index, int numExtraLeds)
			: base(name, regularity, regular, index)
		{
			// With fewer than one extra LED, m_numSteps stays 0 and no children exist, so presses
			// just alternate the main LED on and off.
			if (numExtraLeds < 1)
			{
				return;
			}
			m_numSteps = numExtraLeds;
			for (var i = 1; i <= numExtraLeds; i++)
			{
				m_extraLedFunctions.Add(new TestPushSwitchFunction($"{name}.LED{i}", regularity, regular, index));
			}
		}

		public override TileTestModeType TestMode
		{
			get => base.TestMode;
			set
			{
				base.TestMode = value;
				foreach (var func in m_extraLedFunctions)
				{
					func.TestMode = value;
				}
			}
		}

		internal override void Init()
		{
			m_step = 0;
			base.Init();
			foreach (var func in m_extraLedFunctions)
			{
				func.Init();
			}
		}

		protected internal override void Input(ValueEventArgs e)
		{
			if (!(e is SwitchValueEventArgs sw))
			{
				return;     // Ignore other events
			}
			if (sw.SwitchValue == SwitchEventType.ButtonPressed)
			{
				switch (TestMode)
				{
					case TileTestModeType.Button:
						// Turn on/off the appropriate LED on press
						if (m_step < m_numSteps)
						{
							// With 2 extras, successive presses light child 0, then child 1, then
							// the main LED, then turn everything off, then wrap.
							SendArgs(false);
							for (int i = 0; i < m_extraLedFunctions.Count; i++)
							{
								m_extraLedFunctions[i].SendArgs(m_step == i);
							}
						}
						else
						{
							SendArgs(m_step == m_numSteps);
							foreach (var func in m_extraLedFunctions)
							{
								func.SendArgs(false);
							}
						}
						break;
					case TileTestModeType.Soak:
						// Turn off the appropriate LED on press
						if (m_step < m_numSteps)
						{
							// Soak turns off child m_step, then the main LED, and does nothing at
							// the last step.
							m_extraLedFunctions[m_step].SendArgs(false);
						}
						else if (m_step == m_numSteps)
						{
							SendArgs(false);
						}
						break;
				}
				// The step runs from 0 to m_numSteps + 1, which gives m_numSteps + 2 presses per
				// cycle.
				m_step++;

				// We've hit the end of the cycle, wrap it around from the beginning
				if (m_step > m_numSteps + 1)
				{
					m_step = 0;
				}
			}
		}

		public override void UpdateSoakColour(LedColourType colour)
		{
			base.UpdateSoakColour(colour);
			foreach (var func in m_extraLedFunctions)
			{
				func.UpdateSoakColour(colour);
			}
		}

		private readonly int m_numSteps;
		private readonly List<TestPushSwitchFunction> m_extraLedFunctions = new List<TestPushSwitchFunction>();
		private int m_step;
	}
}
