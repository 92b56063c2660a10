/*
 * Lists the programs and screens an assigner can run in, with fixed numbers from 0 to 38.
 */
namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The program or screen an assigner runs in.
	/// </summary>
	public enum ServerLocation
	{
		/// <summary>
		/// Zero, so a location left unset reads as Unknown.
		/// </summary>
		Unknown = 0,
		AudioServer = 1,
		PreviewServer = 2,
		ControlSurface = 3,
		FrontPanel = 4,
		OverviewScreen = 5,
		SmallScreen = 6,
		MeterBridge = 7,
		MeterBridgeController = 8,
		TabletBridge = 9,
		DscopeManager = 10,
		TestHarness = 11,
		ChannelView1 = 12,
		ChannelView2 = 13,
		SetupMenu = 14,
		EffectsMenu = 15,
		AutomationMenu = 16,
		/// <summary>
		/// ControlSurface0 to ControlSurface6 take 17 to 23, so surface n is 17 plus n. They are
		/// separate from the single ControlSurface at 3.
		/// </summary>
		ControlSurface0 = 17,
		ControlSurface1 = 18,
		ControlSurface2 = 19,
		ControlSurface3 = 20,
		ControlSurface4 = 21,
		ControlSurface5 = 22,
		ControlSurface6 = 23,
		CentreMeterBridge = 24,
		/// <summary>
		/// MeterBridgeScreen1 to MeterBridgeScreen12 take 25 to 36, so screen n is 24 plus n.
		/// </summary>
		MeterBridgeScreen1 = 25,
		MeterBridgeScreen2 = 26,
		MeterBridgeScreen3 = 27,
		MeterBridgeScreen4 = 28,
		MeterBridgeScreen5 = 29,
		MeterBridgeScreen6 = 30,
		MeterBridgeScreen7 = 31,
		MeterBridgeScreen8 = 32,
		MeterBridgeScreen9 = 33,
		MeterBridgeScreen10 = 34,
		MeterBridgeScreen11 = 35,
		MeterBridgeScreen12 = 36,
		ConnectionManager = 37,
		SCC = 38,
	}
}
