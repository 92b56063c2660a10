/*
 * Converts the RTA scale's top and bottom settings to dB levels. Any value not matched explicitly
 * falls to the default: 0 for the top and -10 for the bottom.
 */
namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// The dB levels of the RTA scale's ends.
	/// </summary>
	public static class MeterPluginRtaScaleHelpers
	{
		public static int AsInt(this MeterPluginRtaScaleTop scaleTop)
		{
			return scaleTop == MeterPluginRtaScaleTop.N20 ? -20 : 0;
		}

		public static int AsInt(this MeterPluginRtaScaleBottom scaleBottom)
		{
			switch (scaleBottom)
			{
				case MeterPluginRtaScaleBottom.Min62:
					return -62;
				case MeterPluginRtaScaleBottom.MeterPluginRtaScaleBottom1_5:
					return -15;
				default:
					return -10;
			}
		}
	}
}
