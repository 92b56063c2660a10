using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
	public class TestEncoderAndFlagFunction : TileTestFunction
	{
		/// <summary>
		/// hasTouchSense and hasSwitch pick which of the three touch-mode colour rules in
		/// HandlePositionEvent and ApplySwitchTouchColourUpdate apply.
		/// </summary>
		public TestEncoderAndFlagFunction( string name, AssignerRegularity regularity, int regular, int index,
		                                   bool hasTouchSense = true, bool hasSwitch = true )
			: base( name, regularity, regular, index, DisplayAs.Test, s_initialArgs )
		{
			m_hasTouchSense = hasTouchSense;
			m_hasSwitch = hasSwitch;

			m_currentValue = s_initialArgs.RealValue;

			// Both event functions share the parent's regularity, regular and index, and differ
			// only by the ".Touch" or ".Switch" name suffix.
			var touchSense = new EventSwitchAssignerFunction( name + ".Touch", regularity, regular, index, s_legends,
			                                                  HandleTouchEvent );
			m_switchFunction = new EventSwitchAssignerFunction( name + ".Switch", regularity, regular, index, s_legends,
			                                                    HandleSwitchEvent );
		}

		private const double TravelMin = 0;

		// Must match the number of extra colours given to the controls.
		private static readonly LedColourType[] s_ledColours = new[]
		                                                        {
			                                                        LedColourType.Green, LedColourType.Orange,
			                                                        LedColourType.Red
		                                                        };

		private int m_colourIndex;
		private static readonly string[] s_legends = new[] {"TstE", "Test Enc", "Test Encoder"};

		/// <summary>
		/// Colour positions run from 0 up to just under the colour count, so truncating a position
		/// always gives a valid index into s_ledColours: with three colours the maximum is 2.99,
		/// which truncates to 2 (Red), never 3.
		/// </summary>
		private static readonly double s_travelMax = s_ledColours.Length - 0.01;
		private bool m_touched;

		// Protected so that extra LED code can access it.
		protected bool m_pressed;
		protected bool m_on;

		private readonly EventSwitchAssignerFunction m_switchFunction;

		// We cache this colour, so that we only change the button colours when we need to.
		private LedColourType? m_currentColour;
		private readonly bool m_hasTouchSense;
		private readonly bool m_hasSwitch;

		private double m_currentValue;
		/// <summary>
		/// Shared by every instance as the initial value passed to the base class; the constructor
		/// copies its RealValue into m_currentValue.
		/// </summary>
		private static readonly RealValueEventArgs s_initialArgs = new RealValueEventArgs( TravelMin );

		/// <summary>
		/// Sets the starting LED state for the current test mode. All-on starts white at full
		/// travel, while touch and soak start off at minimum travel.
		/// </summary>
		internal override void Init()
		{
			SetInputValidity( InputValidity.OutputOnly, true );
			SetOutputValidity( OutputValidity.InputOnly, true );

			var colourIndex = TravelMin;
			switch( TestMode )
			{
				case TileTestModeType.Touch:
				case TileTestModeType.Soak:
					m_on = false;
					colourIndex = TravelMin;
					break;

				case TileTestModeType.AllOn:
					m_on = true;
					colourIndex = s_travelMax;
					break;
			}

			// The cast truncates, so the all-on maximum of 2.99 gives index 2, the last colour.
			m_colourIndex = (int)colourIndex;
			ApplyWhiteOrOff( m_on );

			SendToDisplays( new RealValueEventArgs( colourIndex ) );
		}

		protected internal override void Input( ValueEventArgs e )
		{
			var args = e as RealValueEventArgs;

			if( args != null )
			{
				HandlePositionEvent( args );
				// We do always send the value update because it's probably not done automatically anyway.
				SendToDisplays( args );
			}
		}

		private void HandlePositionEvent( RealValueEventArgs args )
		{
			if( TestMode == TileTestModeType.Touch )
			{
				// Save this position, between any touched or not. 
				m_currentValue = args.RealValue;

				// We divide into different colours depending on the range, and 'dim' those colours if not touched. 
				var newColourIndex = (int) args.RealValue;
				m_colourIndex = newColourIndex;

				s_testModeTrace.TraceEvent( System.Diagnostics.TraceEventType.Information, $"TestEncoderAndFlagFunction: Received position of {Name} with {newColourIndex} in {TestMode}" );

				if( m_hasTouchSense && m_hasSwitch )
				{
					// Our change only makes a difference if we're touched or the colour is showing.
					if( m_touched || ( m_currentColour != LedColourType.Off ) )
					{
						ApplyCurrentColourIndexColour();
						return;
					}
				}
				else
				{
					// We want to let the odd 'perfect' values change through, though.
					var colourUpdated = ApplyMinOrMaxColour( true );
					if( !m_hasTouchSense && !m_hasSwitch && !colourUpdated )
					{
						// Update the daft 'min'and 'max' values for switch tests where there will be no colour change now on touch. 
						colourUpdated = ApplyMinOrMaxColour( false );
						if( !colourUpdated )
						{
							// No 'always forced' changes?
							ApplyCurrentColourIndexColour();
						}
					}
					// If the switch is off and we're not touched, then we don't want to respond any other time on the position because a touch already got us the update.

					if( ( ( m_currentColour != LedColourType.Off ) || ( m_touched && !m_hasSwitch ) ) && !colourUpdated )
					{
						ApplyCurrentColourIndexColour();
						return;
					}
				}

			}
			else if( TestMode == TileTestModeType.AllOn )
			{
				// Any position at or below zero, including a negative one, ends the all-on run and
				// restores full input and output validity.
				if( args.RealValue <= TravelMin )
				{
					// Return to the unprepared state once the control has been brought back to the minimum.
					s_testModeTrace.TraceEvent( System.Diagnostics.TraceEventType.Information, $"TestEncoderAndFlagFunction: Position of {Name} now at {TravelMin} in {TestMode}" );
					SetInputValidity( InputValidity.InputAndOutput, true );
					SetOutputValidity( OutputValidity.InputAndOutput, true );
				}
			}
		}

		// Only used for touch mode.
		private void HandleTouchEvent( EventSwitchAssignerFunction function, SwitchValueEventArgs args )
		{
			// Ignore if we can't touch. 
			if( !m_hasTouchSense )
			{
				return;
			}
			// Nothing to do unless in touch mode. 
			if( TestMode != TileTestModeType.Touch )
			{
				return;
			}

			switch( args.SwitchValue )
			{
				case SwitchEventType.Pressed:
					m_touched = true;
					break;

				case SwitchEventType.Released:
					m_touched = false;
					break;

				default:
					// Ignore this event type. 
					return;
			}

			// We have a press or release we need to act on.
			// Updates the state of the button and may update the colours.
			ApplySwitchTouchColourUpdate();
		}

		// We might be overridden with extra buttons that support this.
		protected virtual void HandleSwitchEvent( EventSwitchAssignerFunction assignerFunction, SwitchValueEventArgs args )
		{
			// Does this device actually have a switch?
			if( !m_hasSwitch )
			{
				return;
			}

			switch( args.SwitchValue )
			{
				case SwitchEventType.Pressed:
					m_pressed = true;

					// Toggle the on/off in touch mode.
					switch( TestMode )
					{
						case TileTestModeType.Touch:
							m_on = !m_on;
							break;

						case TileTestModeType.AllOn:
							ApplyOff();
							break;
					}
					break;

				case SwitchEventType.Released:
					// Just needed in case we have extra LEDs attached else everything is done in HandleTouchEvent. 
					m_pressed = false;
					break;

				default:
					// Ignore
					return;
			}

			if( TestMode == TileTestModeType.Touch )
			{
				// We want to update the display. This might just turn all the colours off or change them on.
				ApplySwitchTouchColourUpdate();
			}
		}

		/// <summary>
		/// Touch forces the position colour, and for controls without touch sense so does the
		/// switch being on. Otherwise the LED is white when a switch is present and on, and off in
		/// every other case.
		/// </summary>
		private void ApplySwitchTouchColourUpdate()
		{
			// If we're touched, then we show the color whether the switch is on or not.
			// If we're not touched and the switch is on, we show the colour.
			// If we're not touched and the switch is off, we turn the colour off.
			if( m_touched || ( !m_hasTouchSense && m_on ) )
			{
				// The index is recomputed from the saved position, because touch or switch events
				// can arrive without a fresh position.
				m_colourIndex = (int) m_currentValue;
				ApplyCurrentColourIndexColour();
			}
			else
			{
				// Turn off the colour. 
				ApplyWhiteOrOff( m_hasSwitch && m_on );
			}
		}

		/// <summary>
		/// Returns true only when the saved position is exactly at the travel end being tested:
		/// 2.99 for white, 0 for off. The test uses an exact match because positions are compared
		/// against fixed constants.
		/// </summary>
		private bool ApplyMinOrMaxColour( bool setWhite )
		{
			var targetRealValue = setWhite ? s_travelMax : TravelMin;

			// If we have a switch but no touch sense then the colour doesn't matter until the switch is turned on. 
			if( m_hasSwitch && !m_hasTouchSense && !m_on )
			{
				return false;
			}

			// We check the value against hard-coded values. 
			if( Math.Abs( m_currentValue - targetRealValue ) <= 0 )
			{
				ApplyWhiteOrOff( setWhite );
				return true;
			}
			return false;
		}

		protected void ApplyWhiteOrOff( bool white )
		{
			ApplyColour( white ? LedColourType.White : LedColourType.Off );
		}

		protected void ApplyOff()
		{
			ApplyColour( LedColourType.Off );
		}

		private void ApplyCurrentColourIndexColour()
		{
			ApplyColour( s_ledColours[m_colourIndex] );
		}

		/// <summary>
		/// Network sends and base-colour updates happen only when the colour really changes, so
		/// repeated position events cause no traffic.
		/// </summary>
		private void ApplyColour( LedColourType colour )
		{
			if( colour != m_currentColour )
			{
				m_currentColour = colour;

				// Send the new colour to the test function to forward the colour across the network. 
				var status = colour == LedColourType.Off ? LedStatus.Off : LedStatus.On;
				// The colour goes out through the switch function, so the control's button LED
				// follows it.
				m_switchFunction.SendToDisplays( LedValueEventArgs.Create( status, colour, default( LedColourType ) ) );
				SetBaseColour( colour, true );
			}
		}

		protected override void CollatePrepareData()
		{
			// Init can sometimes occur on startup, but Test functions aren't part of that.
			if( PrepareData == null )
			{
				PrepareData = new RealPrepareEventArgs();
			}

			var realPrepareData = PrepareData as RealPrepareEventArgs;
			PriroraAssert.Assert( realPrepareData != null, "TestEncoderAndFlagFunction prepare data is null." );
			// The prepared travel and scale both run from 0 to 2.99, which keeps incoming
			// positions inside the colour index range.
			realPrepareData.TravelMin = realPrepareData.ScaledMin = TravelMin;
			realPrepareData.TravelMax = realPrepareData.ScaledMax = s_travelMax;

			base.CollatePrepareData();
		}

		/// <summary>
		/// Soak sends full travel every tick, so the displayed position stays at the end while the
		/// colour cycles.
		/// </summary>
		public override void UpdateSoakColour( LedColourType colour )
		{
			// Send next step to the touch-sensitive controls. 
			ApplyColour( colour );

			// Send the final value to all controls. 
			SendToDisplays( new RealValueEventArgs( s_travelMax ) );
		}
	}
}
