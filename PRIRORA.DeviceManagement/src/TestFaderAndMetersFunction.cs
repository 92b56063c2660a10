using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
	public class TestFaderAndMetersFunction : TileTestFunction
	{
		// Process-level static soak move count, visible to the nested move count function.
		public static int SoakMoveCount
		{
			get { return s_soakMoveCount; }
			set
			{
				// Set the move count which defines how many soak ticks happen between each fader/meter update.
				// For ease of configuration we only accept positive values and will flip the supplied value for negative inputs. 
				s_soakMoveCount = Math.Abs( value );
			}
		}

		private readonly TestModeMeterCollection m_meterSectionsCollection;

		public TestFaderAndMetersFunction( string name, AssignerRegularity regularity, int regular, int index,
		                                   TestModeMeterCollection meterSections = null, bool hasTouchSense = true )
			: base( name, regularity, regular, index, DisplayAs.Test, null )
		{
			m_meterSectionsCollection = meterSections ?? new TestModeMeterCollection();
			m_hasTouchSense = hasTouchSense;

			foreach( var meterSection in Sections )
			{
				var meterTestFunction = new MeterTestFunction( name + "." + meterSection.Name, regularity, regular, index );
				m_meterTestFuncs.Add( meterSection.Name, meterTestFunction );
			}

			m_numTotalSegments = m_meterSectionsCollection.TotalSegments;
			// A zero segment count is raised to 1, which keeps the percentage division and the
			// travel range from being zero.
			if( m_numTotalSegments == 0 )
			{
				m_numTotalSegments = 1;
			}

			// With 50 segments the multiplier is 0.5. At 25 segments or fewer it is capped at 1.
			m_travelMultiplier = Math.Min( 25d / m_numTotalSegments, 1d );

			m_faderPercentageFunction = new ReadonlyRealAssignerFunction( name + ".Percentage", regularity, regular, index,
			                                                              DisplayAs.FaderWithLabel, 0, 0, 100, new[] { "Test", "TestFaderPercent" } );
		}

		protected internal override void Input( ValueEventArgs e )
		{
			switch( TestMode )
			{
				case TileTestModeType.Touch:
				case TileTestModeType.AllOn:
					break;
				default:
					return;
			}

			var realValueEventArgs = e as RealValueEventArgs;
			if( realValueEventArgs == null )
			{
				var switchTouchEventArgs = e as SwitchValueEventArgs;
				if( switchTouchEventArgs == null )
				{
					return;
				}
				switch( TestMode )
				{
					case TileTestModeType.Touch:
						// Any touch event other than a press counts as released.
						m_touched = switchTouchEventArgs.SwitchValue == SwitchEventType.Pressed;

						// Update the LEDs and percentage from the current position...
						LightMeters();
						UpdatePercentageFunction();
						break;

					case TileTestModeType.AllOn:
						break;
				}
				return;
			}

			// We have a value event in either touch or all-on mode. 
			var realValue = realValueEventArgs.RealValueAsInt;
			// Example: a position of 15 on 60 segments gives 25%.
			var percentageValue = 100 * ( realValueEventArgs.RealValue / m_numTotalSegments );
			switch( TestMode )
			{
				case TileTestModeType.Touch:
					if( m_ledsOn != realValue )
					{
						m_ledsOn = realValue;
						LightMeters();
					}
					// The base lights white only above 99%, which in practice means full travel.
					SetBaseColour( percentageValue > 99 ? LedColourType.White : LedColourType.Off, true );
					UpdatePercentageFunction( percentageValue );
					break;

				case TileTestModeType.AllOn:
					// Update the LEDs and percentage to all-off or all-on...
					if( realValue < m_ledsOn )
					{
						m_ledsOn = realValue;
						LightMeters();
					}
					// This test runs from 100% down to 0%.
					// When we get to 0, everything goes back to 'prepared' status and stops.
					// So, we only listen to decreasing values. 
					if( percentageValue < m_percentageValue )
					{
						UpdatePercentageFunction( percentageValue );
						// The check is exact, so only a position of exactly zero returns the
						// control to the unprepared state.
						if( Math.Abs( m_percentageValue) <= 0 )
						{
							SetInputValidity( InputValidity.InputAndOutput, true );
							SetOutputValidity( OutputValidity.InputAndOutput, true );
							// Reset unprepared state colour here. 
							m_faderPercentageFunction.SetBaseColour( LedColourType.Off, true );
						}
					}
					break;
			}

			// We do always send the raw value update because it's probably not done automatically anyway.
			SendToDisplays( realValueEventArgs );
		}

		protected void LightMeters()
		{
			switch( TestMode )
			{
				case TileTestModeType.Touch:
				case TileTestModeType.AllOn:
					// In touch and all-on modes the meters show a level only while touched. When
					// not touched, every section is cleared.
					if( m_touched )
					{
						var ledsLeft = m_ledsOn;
						// The lit count fills the sections in order. Example: sections of 10 and 8
						// with 14 lit show 10 and 4.
						foreach( var section in Sections )
						{
							// As the overall value only increases, each fader section will only increase or be reset to zero never partially light.
							ValueEventArgs args;
							if( ledsLeft >= section.NumSegments )
							{
								args = new IntValueEventArgs( section.NumSegments );
							}
							else if( ledsLeft <= 0 )
							{
								args = new IntValueEventArgs( 0 );
							}
							else
							{
								args = new IntValueEventArgs( ledsLeft );
							}
							m_meterTestFuncs[section.Name].SendToDisplays( args );
							ledsLeft -= section.NumSegments;
						}
					}
					else
					{
						foreach( var section in Sections )
						{
							var args = new IntValueEventArgs( 0 );
							m_meterTestFuncs[section.Name].SendToDisplays( args );
						}
					}
					break;

				case TileTestModeType.Soak:
					// Update soak mode lighting levels only. 
					if( s_soakFaderPositions[m_soakPositionStep] == 1 )
					{
						foreach( var section in Sections )
						{
							ValueEventArgs args = new IntValueEventArgs( 0 );
							m_meterTestFuncs[section.Name].SendToDisplays( args );
						}
					}
					else
					{
						foreach( var section in Sections )
						{
							var args = new IntValueEventArgs( section.NumSegments );
							m_meterTestFuncs[section.Name].SendToDisplays( args );
						}
					}
					break;
			}
		}

		private void UpdatePercentageFunction( double? percentageValue = null )
		{
			if( percentageValue != null )
			{
				m_percentageValue = percentageValue.Value;
			}
			// Both the text number (the value passed) and the fader colour depend on the raw 'touched' i.e. fader touch...
			m_faderPercentageFunction.SendValue( m_touched ? m_percentageValue : 0 );
			m_faderPercentageFunction.SetBaseColour( m_touched ? LedColourType.White : LedColourType.Off, true );
		}


		protected override void CollatePrepareData()
		{
			// Init can sometimes occur on startup, but Test functions aren't part of that.
			if( PrepareData == null )
			{
				PrepareData = new RealPrepareEventArgs();
			}

			var realPrepareData = PrepareData as RealPrepareEventArgs;
			realPrepareData.TravelMin = realPrepareData.ScaledMin = 0;
			realPrepareData.TravelMax = realPrepareData.ScaledMax = m_numTotalSegments;
			realPrepareData.TravelMultiplier = m_travelMultiplier;

			base.CollatePrepareData();
		}

		internal override void Init()
		{
			SetBaseColours( LedColourType.White );
			SetInputValidity( InputValidity.OutputOnly, true );
			SetOutputValidity( OutputValidity.InputOnly, true );

			// No touches yet.
			if( TestMode == TileTestModeType.Touch )
			{
				SetBaseColour( LedColourType.Off, true );
			}

			switch( TestMode )
			{
				case TileTestModeType.Touch:
				case TileTestModeType.Soak:
					m_ledsOn = 0;
					m_soakCount = 0;
					m_soakPositionStep = 0;
					// A touch-sense control in touch mode starts untouched. Controls without touch
					// sense, and soak mode, are treated as always touched.
					m_touched = ( m_hasTouchSense ? ( TestMode != TileTestModeType.Touch ) : true );

					// Update the level etc.
					LightMeters();
					PrepareAgain();
					SendToDisplays( new RealValueEventArgs( 0 ) );
					break;

				case TileTestModeType.AllOn:
					m_ledsOn = m_numTotalSegments;
					m_touched = true;

					// Update the level etc.
					LightMeters();
					PrepareAgain();
					SendToDisplays( new RealValueEventArgs( m_numTotalSegments ) );
					break;
			}

			// Update the fader text & fader colour to correspond to the new 'touched' status and new value.
			switch( TestMode )
			{
				case TileTestModeType.Touch:
					UpdatePercentageFunction( 0 );
					break;
				case TileTestModeType.Soak:
				case TileTestModeType.AllOn:
					UpdatePercentageFunction( 100 );
					break;
			}
		}

		public static void CreateSoakModeFaderMoveCountFunction()
		{
			// Creating the function is enough on its own. The result is not kept, and the
			// registration is assumed to happen inside the function's constructor.
			var soakModeFaderCountFunction = new SoakModeFaderMoveCount( "SoakModeFaderMoveCount", AssignerRegularity.SystemLevel, 0, 0 );
		}

		public override void UpdateSoakColour( LedColourType colour )
		{
			m_soakCount++;
			if( m_soakCount >= SoakMoveCount )
			{
				// Each move advances one place through the positions list and wraps at the end: 0,
				// 0.5, 1, 1/3, 2/3, then 0 again.
				m_soakPositionStep = ( m_soakPositionStep + 1 ) % s_soakFaderPositions.Length;

				// The position is scaled to the segment count. Example: 60 segments at 2/3 gives
				// 40.
				SendToDisplays( new RealValueEventArgs( m_numTotalSegments * s_soakFaderPositions[m_soakPositionStep] ) );
				LightMeters();
				m_soakCount = 0;
			}
			SetBaseColours( colour );
		}

		private void SetBaseColours( LedColourType colour )
		{
			SetBaseColour( colour, true );
			foreach( var function in m_meterTestFuncs.Values )
			{
				function.SetBaseColour( colour, true );
			}
			m_faderPercentageFunction.SetBaseColour( colour, true );
		}

		// Added positions to the array to reflect movements up and down the smaller area of the fader near the soak values of 0 and 100%.
		private static readonly double[] s_soakFaderPositions = new[] { 0, 0.5, 1, 1d/3, 2d/3 };
		// Default number of soak ticks.
		private static int s_soakMoveCount = 60;

		/// <summary>A control type just to allow us to send absolute values to the meter sections.</summary>
		protected class MeterTestFunction : AssignerFunction
		{
			public MeterTestFunction( string name, AssignerRegularity regularity, int regular, int index )
				: base( name, regularity, regular, index, DisplayAs.MeterStaticValue, new IntValueEventArgs( 0 ), InputValidity.OutputOnly,
				        OutputValidity.InputOnly, DisplayUnits.ScaleAtEachDevice )
			{
			}

			protected internal override void Input( ValueEventArgs e )
			{
				s_trace.TraceEvent( System.Diagnostics.TraceEventType.Error, "MeterTestFunc.Input {0} got unexpected value {1}", Id.Name, e );
			}
		}


		// Private implementation control for masterminding the total move count.
		protected class SoakModeFaderMoveCount : IntAssignerFunction
		{
			public SoakModeFaderMoveCount( string name, AssignerRegularity regularity, int regular, int index )
				: base( name, regularity, regular, index, DisplayAs.NumberEntry,
				        new IntValueEventArgs( SoakMoveCount ), int.MinValue, int.MaxValue, InputValidity.OutputOnly, OutputValidity.InputOnly )
			{
			}

			protected override void IntInput( IntValueEventArgs e )
			{
				// The value goes through the property, so negatives are flipped and the display
				// shows the value that was stored.
				SoakMoveCount = e.IntValue;
				SendToDisplays( new IntValueEventArgs( SoakMoveCount ) );
			}
		}

		protected readonly int m_numTotalSegments;
		private readonly double m_travelMultiplier;

		protected int m_ledsOn;
		private double m_percentageValue;
		protected int m_soakCount;
		private int m_soakPositionStep;
		protected bool m_touched;

		private readonly bool m_hasTouchSense;

		private IReadOnlyList<TestModeMeterCollection.MeterControlInfo> Sections
		{
			get { return m_meterSectionsCollection.MeterControlInfos; }
		}

		private readonly Dictionary<string, MeterTestFunction> m_meterTestFuncs = new Dictionary<string, MeterTestFunction>();
		private readonly ReadonlyRealAssignerFunction m_faderPercentageFunction;
	}
}
