/*
 * Keeps one shared tile test mode and passes it to every registered test function. Mode changes
 * arrive as enum values from the system-level "TileTestModeMonitor" control, go through the
 * TestModeState setter to the device manager, and then go to each function. In Soak mode a timer
 * calls UpdateSoakColour on every function once per tick, cycling the colour Green, Orange, Red.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
	public class TestMode : Singleton<TestMode>
	{
		private TileTestModeType m_testModeState;
		private readonly Timer m_soakTimer;
		private readonly List<TileTestFunction> m_testFuncs = new List<TileTestFunction>();
		private LedColourType m_soakColour = LedColourType.Green;
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource( "TestMode" );

		public TestMode()
		{
			// The timer controlling the soak mode transition.
			m_soakTimer = new Timer( SoakTimerCallback );
			// Leaves the timer stopped until Soak mode starts it.
			m_soakTimer.Change( Timeout.Infinite, Timeout.Infinite );

			new EventAssignerControl( "TileTestModeMonitor", AssignerRegularity.SystemLevel, 0, 0 ).DisplayChanged += TestModeChanged;
		}

		public void Init()
		{
		}

		public void AddFunction( TileTestFunction function )
		{
			PriroraAssert.Assert( function != null );

			// Adding the same function twice does nothing. A new function is given the current
			// mode, so it matches the functions already registered.
			if( !m_testFuncs.Contains( function ) )
			{
				function.TestMode = TestModeState;
				m_testFuncs.Add( function );
			}
		}

		private void TestModeChanged( object o, ValueEventArgs e )
		{
			var args = e as EnumValueEventArgs<TileTestModeType>;
			if( args != null )
			{
				TestModeState = args.EnumValue;
			}
		}

		public TileTestModeType TestModeState
		{
			get { return m_testModeState; }
			set
			{
				m_testModeState = value;

				// Test mode is enabled for anything but Off.
				var enableTestMode = ( value != TileTestModeType.Off );
				PriroraDeviceManager.Instance.EnableTestMode( enableTestMode );

				foreach( var function in m_testFuncs )
				{
					function.TestMode = value;
				}

				// Thing to do specifically when we change modes. 
				if( value == TileTestModeType.Soak )
				{
					m_soakColour = LedColourType.Green;
					// Starting at Green and running one tick right away lets the LEDs change
					// without waiting for the first timer period. Setting Soak again while already
					// in Soak also restarts the cycle.
					SoakTimerCallback( null );
					StartSoakTimer();
				}
				else
				{
					StopSoakTimer();
				}
			}
		}

		private void StartSoakTimer()
		{
			// After the first tick, the timer fires every 2000 ms.
			m_soakTimer.Change( 2000, 2000 );
		}

		private void StopSoakTimer()
		{
			m_soakTimer.Change( Timeout.Infinite, Timeout.Infinite );
		}

		private void SoakTimerCallback( object o )
		{
			try
			{
				ThreadManager.AddAndSetDebugName( "SoakTimerCallback" );

				foreach( var function in m_testFuncs )
				{
					function.UpdateSoakColour( m_soakColour );
				}

				// Each tick sends the colour it holds and then moves on. A Green tick sets the
				// next colour to Orange, and Red wraps back to Green.
				switch( m_soakColour )
				{
					case LedColourType.Green:
						m_soakColour = LedColourType.Orange;
						break;

					case LedColourType.Orange:
						m_soakColour = LedColourType.Red;
						break;

					case LedColourType.Red:
						m_soakColour = LedColourType.Green;
						break;
				}
			}
			catch( Exception e )
			{
				s_trace.TraceEvent( TraceEventType.Error, 0, "SoakTimerCallback failed with {0}", e );
				// If the exception is not rethrown, it is only logged and the timer keeps firing.
				if( ProcessUtil.UnhandledExceptionsTerminateProcess )
				{
					throw;
				}
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}
	}
}
