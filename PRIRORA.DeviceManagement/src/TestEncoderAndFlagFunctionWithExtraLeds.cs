using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
	/// <summary>This switch and encoder function provides both the button touch/click LEDs and extra button LEDs. 
	///  </summary>
	public class TestEncoderAndFlagFunctionWithExtraLeds : TestEncoderAndFlagFunction
	{
		public TestEncoderAndFlagFunctionWithExtraLeds( string name, AssignerRegularity regularity, int regular, int index,
		                                                int numExtraLeds, bool hasTouchSense = true )
			: base( name, regularity, regular, index, hasTouchSense )
		{
			// The base field is private, so this class keeps its own copy of the same flag.
			m_hasTouchSense = hasTouchSense;

			// With no extra LEDs, m_numSteps stays 0, and a press then goes straight to the base
			// handling.
			if( numExtraLeds < 1 )
			{
				return;
			}

			// For good measure we record how many steps we have, including the base extra LEDs. 
			m_numSteps = numExtraLeds;
			// We create a test function for each of the extra LED steps.
			for( var ledIndex = 1; ledIndex <= numExtraLeds; ledIndex++ )
			{
				m_extraLedFunctions.Add( new TestPushSwitchFunction( name + ".LED" + ledIndex, regularity, regular, index ) );
			}
		}

		// Set every colour function at the same time as the primary function and allows us to control all the LEDs from one function. 
		public override TileTestModeType TestMode
		{
			get { return base.TestMode; }
			// Setting the mode here also sets it on the extra LED functions, so they never run in
			// a different mode from the base control.
			set
			{
				base.TestMode = value;
				foreach( var function in m_extraLedFunctions )
				{
					function.TestMode = value;
				}
			}
		}

		internal override void Init()
		{
			// The step is reset before base initialisation, so every mode change restarts the
			// sequence from the first extra LED.
			m_step = 0;
			base.Init();
			foreach( var function in m_extraLedFunctions )
			{
				function.Init();
			}
		}

		// We respond to switch events and extra handling for the switch with multiple sequences.
		protected override void HandleSwitchEvent( EventSwitchAssignerFunction assignerFunction, SwitchValueEventArgs args )
		{
			switch( args.SwitchValue )
			{
				case SwitchEventType.Pressed:
					m_pressed = true;

					// We have multiple steps in this class.
					switch( TestMode )
					{
						// Our steps here keep cycling while in touch mode. 
						case TileTestModeType.Touch:
							// We are only on at the final step.
							if( m_hasTouchSense )
							{
								// For touch-sense controls the base colour is on only at step
								// m_numSteps. Steps run from 0 to m_numSteps+1, so the last step
								// turns everything off.
								m_on = ( m_step == m_numSteps );
							}

							if( m_step < m_numSteps )
							{
								// Turn off the base colours.
								// Light only the extra LED for this step.
								ApplyOff();
								for( int ledIndex = 0; ledIndex < m_extraLedFunctions.Count; ledIndex++ )
								{
									m_extraLedFunctions[ledIndex].SendArgs( m_step == ledIndex );
								}
							}
							else
							{
								// Just let the base code handle this.
								if( m_hasTouchSense )
								{
									ApplyWhiteOrOff( m_step == m_numSteps );
								}
								else
								{
									base.HandleSwitchEvent( assignerFunction, args );
								}

								// Turn all the extra LEDs off. 
								foreach( var function in m_extraLedFunctions )
								{
									function.SendArgs( false );
								}
							}
							break;

						case TileTestModeType.AllOn:
							// Each press turns off the next LED in turn, then the base colour.
							if( m_step < m_numSteps )
							{
								// Turn the LED at the current step off. 
								m_extraLedFunctions[m_step].SendArgs( false );
							}
							else if( m_step == m_numSteps )
							{
								ApplyOff();
							}
							break;
					}

					// Step to the next step, looping back round at the end.
					m_step++;
					// Example with 2 extra LEDs: steps go 0, 1, 2, 3 and then wrap to 0, so there
					// are four presses per cycle: LED1, LED2, base, all off.
					if( m_step > m_numSteps + 1 )
					{
						m_step = 0;
					}
					break;

				case SwitchEventType.Released:
					m_pressed = false;
					break;

				default:
					// Ignore
					return;
			}
		}

		public override void UpdateSoakColour( LedColourType colour )
		{
			// Update the base colour progression.
			base.UpdateSoakColour( colour );

			// Update the extra off/on LEDs progression with the same colour.
			foreach( var function in m_extraLedFunctions )
			{
				function.UpdateSoakColour( colour );
			}
		}

		private int m_step;
		private readonly int m_numSteps;
		private readonly bool m_hasTouchSense;

		private readonly List<TestPushSwitchFunction> m_extraLedFunctions = new List<TestPushSwitchFunction>();
	}
}
