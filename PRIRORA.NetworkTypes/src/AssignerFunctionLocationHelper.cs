/*
 * Builds AssignerFunctionLocation values from surface and meter bridge instance numbers, with the
 * same numbering as the control-location helper. Values outside the mapped range fall back to
 * surface 0 or the centre meter bridge screen instead of throwing.
 */
namespace PRIRORA.NetworkTypes
{
	public static class AssignerFunctionLocationHelper
	{
		/// <summary>
		/// Covers 0-6; for example, 9 yields ControlSurface0.
		/// </summary>
		public static AssignerFunctionLocation ControlSurfaceFunctionLocationFromInstance(int instance)
			=> instance switch {
				0 => AssignerFunctionLocation.ControlSurface0,
				1 => AssignerFunctionLocation.ControlSurface1,
				2 => AssignerFunctionLocation.ControlSurface2,
				3 => AssignerFunctionLocation.ControlSurface3,
				4 => AssignerFunctionLocation.ControlSurface4,
				5 => AssignerFunctionLocation.ControlSurface5,
				6 => AssignerFunctionLocation.ControlSurface6,
				_ => AssignerFunctionLocation.ControlSurface0
			};

		/// <summary>
		/// 0 is the centre screen and 1-12 the numbered screens; negative or larger values give the
		/// centre screen.
		/// </summary>
		public static AssignerFunctionLocation MeterBridgeFunctionLocationFromInstance(int instance)
			=> instance switch {
				0 => AssignerFunctionLocation.CentreMeterBridgeScreen,
				1 => AssignerFunctionLocation.MeterBridgeScreen1,
				2 => AssignerFunctionLocation.MeterBridgeScreen2,
				3 => AssignerFunctionLocation.MeterBridgeScreen3,
				4 => AssignerFunctionLocation.MeterBridgeScreen4,
				5 => AssignerFunctionLocation.MeterBridgeScreen5,
				6 => AssignerFunctionLocation.MeterBridgeScreen6,
				7 => AssignerFunctionLocation.MeterBridgeScreen7,
				8 => AssignerFunctionLocation.MeterBridgeScreen8,
				9 => AssignerFunctionLocation.MeterBridgeScreen9,
				10 => AssignerFunctionLocation.MeterBridgeScreen10,
				11 => AssignerFunctionLocation.MeterBridgeScreen11,
				12 => AssignerFunctionLocation.MeterBridgeScreen12,
				_ => AssignerFunctionLocation.CentreMeterBridgeScreen
			};
	}
}
