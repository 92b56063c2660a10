/*
 * Maps assigner control locations to numeric indices and builds locations back from instance
 * numbers. Out-of-range input never throws: each mapping falls back to a default location or
 * index. The channel-view list depends on a global option.
 */
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
	public static class AssignerControlLocationHelper
	{
		/// <summary>
		/// Because this is an iterator, the option is read each time the sequence is enumerated,
		/// not when the method is called; without separate channel views the sequence is empty.
		/// </summary>
		public static IEnumerable<AssignerControlLocation> GetChannelViewControlLocations()
		{
			if (Options.Options.HasSeparateChannelViews)
			{
				yield return AssignerControlLocation.ChannelView1;
				yield return AssignerControlLocation.ChannelView2;
			}
		}

		public static bool IsAChannelViewLocation(this AssignerControlLocation location)
		{
			return location == AssignerControlLocation.ChannelView1
				|| location == AssignerControlLocation.ChannelView2;
		}

		/// <summary>
		/// Control surfaces and meter bridge screens share the same numbers, so an index alone does
		/// not identify a location. ChannelView1 and CentreMeterBridgeScreen, like any unlisted
		/// value, hit the default and give 1.
		/// GetApplicationIndex(ControlSurfaceControlLocationFromInstance(n)) returns n for 0-6, but
		/// meter bridge instance 0 gives CentreMeterBridgeScreen, whose index is 1.
		/// </summary>
		public static int GetApplicationIndex(this AssignerControlLocation location)
			=> location switch {
				AssignerControlLocation.ChannelView2 => 2,
				AssignerControlLocation.ControlSurface0 => 0,
				AssignerControlLocation.ControlSurface1 => 1,
				AssignerControlLocation.ControlSurface2 => 2,
				AssignerControlLocation.ControlSurface3 => 3,
				AssignerControlLocation.ControlSurface4 => 4,
				AssignerControlLocation.ControlSurface5 => 5,
				AssignerControlLocation.ControlSurface6 => 6,
				AssignerControlLocation.MeterBridgeScreen1 => 1,
				AssignerControlLocation.MeterBridgeScreen2 => 2,
				AssignerControlLocation.MeterBridgeScreen3 => 3,
				AssignerControlLocation.MeterBridgeScreen4 => 4,
				AssignerControlLocation.MeterBridgeScreen5 => 5,
				AssignerControlLocation.MeterBridgeScreen6 => 6,
				AssignerControlLocation.MeterBridgeScreen7 => 7,
				AssignerControlLocation.MeterBridgeScreen8 => 8,
				AssignerControlLocation.MeterBridgeScreen9 => 9,
				AssignerControlLocation.MeterBridgeScreen10 => 10,
				AssignerControlLocation.MeterBridgeScreen11 => 11,
				AssignerControlLocation.MeterBridgeScreen12 => 12,
				_ => 1
			};

		/// <summary>
		/// Instances 0-6 map directly; anything else, such as 7 or -1, silently becomes
		/// ControlSurface0.
		/// </summary>
		public static AssignerControlLocation ControlSurfaceControlLocationFromInstance(int instance)
			=> instance switch {
				0 => AssignerControlLocation.ControlSurface0,
				1 => AssignerControlLocation.ControlSurface1,
				2 => AssignerControlLocation.ControlSurface2,
				3 => AssignerControlLocation.ControlSurface3,
				4 => AssignerControlLocation.ControlSurface4,
				5 => AssignerControlLocation.ControlSurface5,
				6 => AssignerControlLocation.ControlSurface6,
				_ => AssignerControlLocation.ControlSurface0
			};

		/// <summary>
		/// Instance 0 means the centre screen and 1-12 the numbered screens; any other value, such
		/// as 13, also gives the centre screen.
		/// </summary>
		public static AssignerControlLocation MeterBridgeControlLocationFromInstance(int instance)
			=> instance switch {
				0 => AssignerControlLocation.CentreMeterBridgeScreen,
				1 => AssignerControlLocation.MeterBridgeScreen1,
				2 => AssignerControlLocation.MeterBridgeScreen2,
				3 => AssignerControlLocation.MeterBridgeScreen3,
				4 => AssignerControlLocation.MeterBridgeScreen4,
				5 => AssignerControlLocation.MeterBridgeScreen5,
				6 => AssignerControlLocation.MeterBridgeScreen6,
				7 => AssignerControlLocation.MeterBridgeScreen7,
				8 => AssignerControlLocation.MeterBridgeScreen8,
				9 => AssignerControlLocation.MeterBridgeScreen9,
				10 => AssignerControlLocation.MeterBridgeScreen10,
				11 => AssignerControlLocation.MeterBridgeScreen11,
				12 => AssignerControlLocation.MeterBridgeScreen12,
				_ => AssignerControlLocation.CentreMeterBridgeScreen
			};
	}
}
