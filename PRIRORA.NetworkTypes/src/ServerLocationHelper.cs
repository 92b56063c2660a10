/*
 * Converts locations between ServerLocation and the AssignerControlLocation and
 * AssignerFunctionLocation enums through extension methods, and builds a short name from a
 * location. Each converter is a switch that pairs members mostly by name, with a few renamed pairs
 * such as MeterBridge and MeterBridgeScreen1, and its bool result reports whether a pair exists.
 * The two control converters cover the same thirty pairs and the two function converters the same
 * thirty-five, so a successful conversion followed by its inverse returns the starting value. No
 * state is shared and the calls can be made in any order.
 */
using System;
using System.Text.RegularExpressions;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Static and made only of extension methods, so callers write
	/// location.ToAssignerControlLocation(out var c) directly on an enum value.
	/// </summary>
	public static class ServerLocationHelper
	{
		/// <summary>
		/// Builds a compact label by keeping only the capitals and digits of the member name, so
		/// ControlSurface0 becomes CS0, MeterBridgeScreen12 becomes MBS12 and CentreMeterBridge
		/// becomes CMB.
		/// </summary>
		public static string ShortEnumName( this ServerLocation location )
		{
			// The pattern matches only a to z, so capitals and digits survive. For a value with no
			// named member, Enum.ToString returns its number, which passes through unchanged. Two
			// names with the same capitals and digits would give the same label, so uniqueness
			// depends on the enum's names.
			return Regex.Replace( location.ToString(), "[a-z]", string.Empty );
		}

		/// <summary>
		/// Returns true only for server locations with a control counterpart. PreviewServer,
		/// SmallScreen, MeterBridgeController, TabletBridge, DscopeManager and TestHarness have no
		/// case here, so they reach the fallback and return false.
		/// </summary>
		public static bool ToAssignerControlLocation( this ServerLocation serverLocation, out AssignerControlLocation assConLocation )
		{
			// The switch compares enum members, so renaming a member on either side breaks the
			// build here. A ServerLocation member added later with no case returns false.
			switch(serverLocation)
			{
				// AudioServer through SetupMenu keep the same member name on both sides.
				case ServerLocation.AudioServer:
					assConLocation = AssignerControlLocation.AudioServer;
					return true;
				case ServerLocation.ControlSurface:
					assConLocation = AssignerControlLocation.ControlSurface;
					return true;
				case ServerLocation.FrontPanel:
					assConLocation = AssignerControlLocation.FrontPanel;
					return true;
				case ServerLocation.OverviewScreen:
					assConLocation = AssignerControlLocation.OverviewScreen;
					return true;
				case ServerLocation.ChannelView1:
					assConLocation = AssignerControlLocation.ChannelView1;
					return true;
				case ServerLocation.ChannelView2:
					assConLocation = AssignerControlLocation.ChannelView2;
					return true;
				case ServerLocation.AutomationMenu:
					assConLocation = AssignerControlLocation.AutomationMenu;
					return true;
				case ServerLocation.EffectsMenu:
					assConLocation = AssignerControlLocation.EffectsMenu;
					return true;
				case ServerLocation.SetupMenu:
					assConLocation = AssignerControlLocation.SetupMenu;
					return true;
				// ControlSurface0 to ControlSurface6 map one to one by index and are separate from
				// the unnumbered ControlSurface above.
				case ServerLocation.ControlSurface0:
					assConLocation = AssignerControlLocation.ControlSurface0;
					return true;
				case ServerLocation.ControlSurface1:
					assConLocation = AssignerControlLocation.ControlSurface1;
					return true;
				case ServerLocation.ControlSurface2:
					assConLocation = AssignerControlLocation.ControlSurface2;
					return true;
				case ServerLocation.ControlSurface3:
					assConLocation = AssignerControlLocation.ControlSurface3;
					return true;
				case ServerLocation.ControlSurface4:
					assConLocation = AssignerControlLocation.ControlSurface4;
					return true;
				case ServerLocation.ControlSurface5:
					assConLocation = AssignerControlLocation.ControlSurface5;
					return true;
				case ServerLocation.ControlSurface6:
					assConLocation = AssignerControlLocation.ControlSurface6;
					return true;
				// The control side adds a Screen suffix, and ToServerLocation maps
				// CentreMeterBridgeScreen back to CentreMeterBridge.
				case ServerLocation.CentreMeterBridge:
					assConLocation = AssignerControlLocation.CentreMeterBridgeScreen;
					return true;
				case ServerLocation.ConnectionManager:
					assConLocation = AssignerControlLocation.ConnectionManager;
					return true;
				// The unnumbered MeterBridge stands in for screen 1. From screen 2 to screen 12
				// the numbers match by name, so MeterBridgeScreen7 maps to MeterBridgeScreen7.
				case ServerLocation.MeterBridge:
					assConLocation = AssignerControlLocation.MeterBridgeScreen1;
					return true;
				case ServerLocation.MeterBridgeScreen2:
					assConLocation = AssignerControlLocation.MeterBridgeScreen2;
					return true;
				case ServerLocation.MeterBridgeScreen3:
					assConLocation = AssignerControlLocation.MeterBridgeScreen3;
					return true;
				case ServerLocation.MeterBridgeScreen4:
					assConLocation = AssignerControlLocation.MeterBridgeScreen4;
					return true;
				case ServerLocation.MeterBridgeScreen5:
					assConLocation = AssignerControlLocation.MeterBridgeScreen5;
					return true;
				case ServerLocation.MeterBridgeScreen6:
					assConLocation = AssignerControlLocation.MeterBridgeScreen6;
					return true;
				case ServerLocation.MeterBridgeScreen7:
					assConLocation = AssignerControlLocation.MeterBridgeScreen7;
					return true;
				case ServerLocation.MeterBridgeScreen8:
					assConLocation = AssignerControlLocation.MeterBridgeScreen8;
					return true;
				case ServerLocation.MeterBridgeScreen9:
					assConLocation = AssignerControlLocation.MeterBridgeScreen9;
					return true;
				case ServerLocation.MeterBridgeScreen10:
					assConLocation = AssignerControlLocation.MeterBridgeScreen10;
					return true;
				case ServerLocation.MeterBridgeScreen11:
					assConLocation = AssignerControlLocation.MeterBridgeScreen11;
					return true;
				case ServerLocation.MeterBridgeScreen12:
					assConLocation = AssignerControlLocation.MeterBridgeScreen12;
					return true;
			}
			// An out parameter must be assigned on every path, so Unknown is written before the
			// false return. Callers should rely on the bool, not on the out value.
			assConLocation = AssignerControlLocation.Unknown;
			return false;
		}
		/// <summary>
		/// Reverses ToAssignerControlLocation over the same thirty pairs. For example,
		/// ServerLocation.MeterBridge goes to MeterBridgeScreen1 and comes back as MeterBridge, so
		/// every location accepted by the forward method round-trips unchanged.
		/// </summary>
		public static bool ToServerLocation( this AssignerControlLocation assContLocation, out ServerLocation serverLocation )
		{
			switch(assContLocation)
			{
				case AssignerControlLocation.AudioServer:
					serverLocation = ServerLocation.AudioServer;
					return true;
				case AssignerControlLocation.ControlSurface:
					serverLocation = ServerLocation.ControlSurface;
					return true;
				case AssignerControlLocation.FrontPanel:
					serverLocation = ServerLocation.FrontPanel;
					return true;
				case AssignerControlLocation.OverviewScreen:
					serverLocation = ServerLocation.OverviewScreen;
					return true;
				case AssignerControlLocation.ChannelView1:
					serverLocation = ServerLocation.ChannelView1;
					return true;
				case AssignerControlLocation.ChannelView2:
					serverLocation = ServerLocation.ChannelView2;
					return true;
				case AssignerControlLocation.SetupMenu:
					serverLocation = ServerLocation.SetupMenu;
					return true;
				case AssignerControlLocation.AutomationMenu:
					serverLocation = ServerLocation.AutomationMenu;
					return true;
				case AssignerControlLocation.EffectsMenu:
					serverLocation = ServerLocation.EffectsMenu;
					return true;
				// Indexed control surfaces map back index for index, and they stay distinct from
				// the unnumbered ControlSurface.
				case AssignerControlLocation.ControlSurface0:
					serverLocation = ServerLocation.ControlSurface0;
					return true;
				case AssignerControlLocation.ControlSurface1:
					serverLocation = ServerLocation.ControlSurface1;
					return true;
				case AssignerControlLocation.ControlSurface2:
					serverLocation = ServerLocation.ControlSurface2;
					return true;
				case AssignerControlLocation.ControlSurface3:
					serverLocation = ServerLocation.ControlSurface3;
					return true;
				case AssignerControlLocation.ControlSurface4:
					serverLocation = ServerLocation.ControlSurface4;
					return true;
				case AssignerControlLocation.ControlSurface5:
					serverLocation = ServerLocation.ControlSurface5;
					return true;
				case AssignerControlLocation.ControlSurface6:
					serverLocation = ServerLocation.ControlSurface6;
					return true;
				// Screen 1 returns to the unnumbered server member MeterBridge, which matches its
				// forward case.
				case AssignerControlLocation.MeterBridgeScreen1:
					serverLocation = ServerLocation.MeterBridge;
					return true;
				case AssignerControlLocation.ConnectionManager:
					serverLocation = ServerLocation.ConnectionManager;
					return true;
				case AssignerControlLocation.MeterBridgeScreen2:
					serverLocation = ServerLocation.MeterBridgeScreen2;
					return true;
				case AssignerControlLocation.MeterBridgeScreen3:
					serverLocation = ServerLocation.MeterBridgeScreen3;
					return true;
				case AssignerControlLocation.MeterBridgeScreen4:
					serverLocation = ServerLocation.MeterBridgeScreen4;
					return true;
				case AssignerControlLocation.MeterBridgeScreen5:
					serverLocation = ServerLocation.MeterBridgeScreen5;
					return true;
				case AssignerControlLocation.MeterBridgeScreen6:
					serverLocation = ServerLocation.MeterBridgeScreen6;
					return true;
				case AssignerControlLocation.MeterBridgeScreen7:
					serverLocation = ServerLocation.MeterBridgeScreen7;
					return true;
				case AssignerControlLocation.MeterBridgeScreen8:
					serverLocation = ServerLocation.MeterBridgeScreen8;
					return true;
				case AssignerControlLocation.MeterBridgeScreen9:
					serverLocation = ServerLocation.MeterBridgeScreen9;
					return true;
				case AssignerControlLocation.MeterBridgeScreen10:
					serverLocation = ServerLocation.MeterBridgeScreen10;
					return true;
				case AssignerControlLocation.MeterBridgeScreen11:
					serverLocation = ServerLocation.MeterBridgeScreen11;
					return true;
				case AssignerControlLocation.MeterBridgeScreen12:
					serverLocation = ServerLocation.MeterBridgeScreen12;
					return true;
				// The Screen suffix is dropped again, which mirrors the forward CentreMeterBridge
				// case.
				case AssignerControlLocation.CentreMeterBridgeScreen:
					serverLocation = ServerLocation.CentreMeterBridge;
					return true;
			}
			// The fallback writes TestHarness, which is a named ServerLocation member, so a false
			// result still leaves a usable-looking value. Unknown, for instance, yields
			// TestHarness with false. TestHarness itself converts forward only to Unknown, so it
			// never round-trips.
			serverLocation = ServerLocation.TestHarness;
			return false;
		}
		/// <summary>
		/// Covers the thirty control pairs plus five server locations that have only a function
		/// counterpart. A caller that gets false from ToAssignerControlLocation can still succeed
		/// here.
		/// </summary>
		public static bool ToAssignerFunctionLocation( this ServerLocation serverLocation, out AssignerFunctionLocation assFuncLocation )
		{
			// Case order has no effect on the result. Each ServerLocation member appears at most
			// once, because a duplicate case label would not compile.
			switch(serverLocation)
			{
				case ServerLocation.AudioServer:
					assFuncLocation = AssignerFunctionLocation.AudioServer;
					return true;
				case ServerLocation.ControlSurface:
					assFuncLocation = AssignerFunctionLocation.ControlSurface;
					return true;
				case ServerLocation.FrontPanel:
					assFuncLocation = AssignerFunctionLocation.FrontPanel;
					return true;
				case ServerLocation.OverviewScreen:
					assFuncLocation = AssignerFunctionLocation.OverviewScreen;
					return true;
				// PreviewServer and SmallScreen have function counterparts but no control ones, so
				// only this mapping accepts them.
				case ServerLocation.PreviewServer:
					assFuncLocation = AssignerFunctionLocation.PreviewServer;
					return true;
				case ServerLocation.SmallScreen:
					assFuncLocation = AssignerFunctionLocation.SmallScreen;
					return true;
				// MeterBridgeController maps to the function member MeterBridge, while the server
				// member MeterBridge maps to MeterBridgeScreen1 further down. The matching names
				// cross over, so these two cases must not be paired by name.
				case ServerLocation.MeterBridgeController:
					assFuncLocation = AssignerFunctionLocation.MeterBridge;
					return true;
				case ServerLocation.TabletBridge:
					assFuncLocation = AssignerFunctionLocation.TabletBridge;
					return true;
				// TabletBridge and DscopeManager are function-only as well. They appear in neither
				// control mapping.
				case ServerLocation.DscopeManager:
					assFuncLocation = AssignerFunctionLocation.DscopeManager;
					return true;
				case ServerLocation.ChannelView1:
					assFuncLocation = AssignerFunctionLocation.ChannelView1;
					return true;
				case ServerLocation.ChannelView2:
					assFuncLocation = AssignerFunctionLocation.ChannelView2;
					return true;
				case ServerLocation.AutomationMenu:
					assFuncLocation = AssignerFunctionLocation.AutomationMenu;
					return true;
				case ServerLocation.EffectsMenu:
					assFuncLocation = AssignerFunctionLocation.EffectsMenu;
					return true;
				case ServerLocation.SetupMenu:
					assFuncLocation = AssignerFunctionLocation.SetupMenu;
					return true;
				// ConnectionManager keeps its name here, as in the control mapping.
				case ServerLocation.ConnectionManager:
					assFuncLocation = AssignerFunctionLocation.ConnectionManager;
					return true;
				case ServerLocation.ControlSurface0:
					assFuncLocation = AssignerFunctionLocation.ControlSurface0;
					return true;
				case ServerLocation.ControlSurface1:
					assFuncLocation = AssignerFunctionLocation.ControlSurface1;
					return true;
				case ServerLocation.ControlSurface2:
					assFuncLocation = AssignerFunctionLocation.ControlSurface2;
					return true;
				case ServerLocation.ControlSurface3:
					assFuncLocation = AssignerFunctionLocation.ControlSurface3;
					return true;
				case ServerLocation.ControlSurface4:
					assFuncLocation = AssignerFunctionLocation.ControlSurface4;
					return true;
				case ServerLocation.ControlSurface5:
					assFuncLocation = AssignerFunctionLocation.ControlSurface5;
					return true;
				case ServerLocation.ControlSurface6:
					assFuncLocation = AssignerFunctionLocation.ControlSurface6;
					return true;
				// CentreMeterBridge gains the Screen suffix, the same as in the control mapping.
				case ServerLocation.CentreMeterBridge:
					assFuncLocation = AssignerFunctionLocation.CentreMeterBridgeScreen;
					return true;
				// The server member MeterBridge becomes screen 1, so function screens 1 to 12 line
				// up with MeterBridge followed by MeterBridgeScreen2 to MeterBridgeScreen12.
				case ServerLocation.MeterBridge:
					assFuncLocation = AssignerFunctionLocation.MeterBridgeScreen1;
					return true;
				case ServerLocation.MeterBridgeScreen2:
					assFuncLocation = AssignerFunctionLocation.MeterBridgeScreen2;
					return true;
				case ServerLocation.MeterBridgeScreen3:
					assFuncLocation = AssignerFunctionLocation.MeterBridgeScreen3;
					return true;
				case ServerLocation.MeterBridgeScreen4:
					assFuncLocation = AssignerFunctionLocation.MeterBridgeScreen4;
					return true;
				case ServerLocation.MeterBridgeScreen5:
					assFuncLocation = AssignerFunctionLocation.MeterBridgeScreen5;
					return true;
				case ServerLocation.MeterBridgeScreen6:
					assFuncLocation = AssignerFunctionLocation.MeterBridgeScreen6;
					return true;
				case ServerLocation.MeterBridgeScreen7:
					assFuncLocation = AssignerFunctionLocation.MeterBridgeScreen7;
					return true;
				case ServerLocation.MeterBridgeScreen8:
					assFuncLocation = AssignerFunctionLocation.MeterBridgeScreen8;
					return true;
				case ServerLocation.MeterBridgeScreen9:
					assFuncLocation = AssignerFunctionLocation.MeterBridgeScreen9;
					return true;
				case ServerLocation.MeterBridgeScreen10:
					assFuncLocation = AssignerFunctionLocation.MeterBridgeScreen10;
					return true;
				case ServerLocation.MeterBridgeScreen11:
					assFuncLocation = AssignerFunctionLocation.MeterBridgeScreen11;
					return true;
				case ServerLocation.MeterBridgeScreen12:
					assFuncLocation = AssignerFunctionLocation.MeterBridgeScreen12;
					return true;
			}
			// TestHarness and any ServerLocation member without a case end here with Unknown and
			// false.
			assFuncLocation = AssignerFunctionLocation.Unknown;
			return false;
		}
		/// <summary>
		/// Inverse of ToAssignerFunctionLocation, with the same pairs, so a round trip returns the
		/// starting value. CentreMeterBridgeScreen maps back to CentreMeterBridge, as in the
		/// control mapping.
		/// </summary>
		public static bool ToServerLocation( this AssignerFunctionLocation assFuncLocation, out ServerLocation serverLocation )
		{
			// Each function location that has a case appears once, so thirty-five members map
			// back. Anything else, including Unknown, takes the fallback below.
			switch(assFuncLocation)
			{
				case AssignerFunctionLocation.AudioServer:
					serverLocation = ServerLocation.AudioServer;
					return true;
				case AssignerFunctionLocation.ControlSurface:
					serverLocation = ServerLocation.ControlSurface;
					return true;
				case AssignerFunctionLocation.FrontPanel:
					serverLocation = ServerLocation.FrontPanel;
					return true;
				case AssignerFunctionLocation.OverviewScreen:
					serverLocation = ServerLocation.OverviewScreen;
					return true;
				case AssignerFunctionLocation.PreviewServer:
					serverLocation = ServerLocation.PreviewServer;
					return true;
				case AssignerFunctionLocation.SmallScreen:
					serverLocation = ServerLocation.SmallScreen;
					return true;
				// The function member MeterBridge returns MeterBridgeController, not the server
				// member MeterBridge. That server member is the result for MeterBridgeScreen1
				// below.
				case AssignerFunctionLocation.MeterBridge:
					serverLocation = ServerLocation.MeterBridgeController;
					return true;
				case AssignerFunctionLocation.TabletBridge:
					serverLocation = ServerLocation.TabletBridge;
					return true;
				case AssignerFunctionLocation.DscopeManager:
					serverLocation = ServerLocation.DscopeManager;
					return true;
				case AssignerFunctionLocation.ChannelView1:
					serverLocation = ServerLocation.ChannelView1;
					return true;
				case AssignerFunctionLocation.ChannelView2:
					serverLocation = ServerLocation.ChannelView2;
					return true;
				case AssignerFunctionLocation.SetupMenu:
					serverLocation = ServerLocation.SetupMenu;
					return true;
				case AssignerFunctionLocation.EffectsMenu:
					serverLocation = ServerLocation.EffectsMenu;
					return true;
				case AssignerFunctionLocation.AutomationMenu:
					serverLocation = ServerLocation.AutomationMenu;
					return true;
				// Indexed control surfaces map back index for index, and they stay distinct from
				// the unnumbered ControlSurface.
				case AssignerFunctionLocation.ControlSurface0:
					serverLocation = ServerLocation.ControlSurface0;
					return true;
				case AssignerFunctionLocation.ControlSurface1:
					serverLocation = ServerLocation.ControlSurface1;
					return true;
				case AssignerFunctionLocation.ControlSurface2:
					serverLocation = ServerLocation.ControlSurface2;
					return true;
				case AssignerFunctionLocation.ControlSurface3:
					serverLocation = ServerLocation.ControlSurface3;
					return true;
				case AssignerFunctionLocation.ControlSurface4:
					serverLocation = ServerLocation.ControlSurface4;
					return true;
				case AssignerFunctionLocation.ControlSurface5:
					serverLocation = ServerLocation.ControlSurface5;
					return true;
				case AssignerFunctionLocation.ControlSurface6:
					serverLocation = ServerLocation.ControlSurface6;
					return true;
				// Screen 1 returns the unnumbered server member MeterBridge. For example,
				// MeterBridgeController goes to MeterBridge and back to MeterBridgeController,
				// while MeterBridge goes to MeterBridgeScreen1 and back to MeterBridge.
				case AssignerFunctionLocation.MeterBridgeScreen1:
					serverLocation = ServerLocation.MeterBridge;
					return true;
				case AssignerFunctionLocation.MeterBridgeScreen2:
					serverLocation = ServerLocation.MeterBridgeScreen2;
					return true;
				case AssignerFunctionLocation.MeterBridgeScreen3:
					serverLocation = ServerLocation.MeterBridgeScreen3;
					return true;
				case AssignerFunctionLocation.MeterBridgeScreen4:
					serverLocation = ServerLocation.MeterBridgeScreen4;
					return true;
				case AssignerFunctionLocation.MeterBridgeScreen5:
					serverLocation = ServerLocation.MeterBridgeScreen5;
					return true;
				case AssignerFunctionLocation.MeterBridgeScreen6:
					serverLocation = ServerLocation.MeterBridgeScreen6;
					return true;
				case AssignerFunctionLocation.MeterBridgeScreen7:
					serverLocation = ServerLocation.MeterBridgeScreen7;
					return true;
				case AssignerFunctionLocation.MeterBridgeScreen8:
					serverLocation = ServerLocation.MeterBridgeScreen8;
					return true;
				case AssignerFunctionLocation.MeterBridgeScreen9:
					serverLocation = ServerLocation.MeterBridgeScreen9;
					return true;
				case AssignerFunctionLocation.MeterBridgeScreen10:
					serverLocation = ServerLocation.MeterBridgeScreen10;
					return true;
				case AssignerFunctionLocation.MeterBridgeScreen11:
					serverLocation = ServerLocation.MeterBridgeScreen11;
					return true;
				case AssignerFunctionLocation.MeterBridgeScreen12:
					serverLocation = ServerLocation.MeterBridgeScreen12;
					return true;
				case AssignerFunctionLocation.ConnectionManager:
					serverLocation = ServerLocation.ConnectionManager;
					return true;
				case AssignerFunctionLocation.CentreMeterBridgeScreen:
					serverLocation = ServerLocation.CentreMeterBridge;
					return true;
			}
			// This uses the same fallback convention as the control inverse: TestHarness with
			// false. Callers must check the result before trusting serverLocation, because
			// TestHarness is also an ordinary member.
			serverLocation = ServerLocation.TestHarness;
			return false;
		}
	}
}
