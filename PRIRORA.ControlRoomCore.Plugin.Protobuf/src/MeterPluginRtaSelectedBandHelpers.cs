namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	public static class MeterPluginRtaSelectedBandHelpers
	{
		/// <summary>
		/// Centre frequencies of the RTA's 31 third-octave bands, band 1 first.
		/// </summary>
		private static readonly string[] s_bandCentres =
		{
			"20", "25", "31.5", "40", "50", "63", "80", "100", "125", "160", "200", "250", "315", "400", "500", "630",
			"800", "1k", "1.25k", "1.6k", "2k", "2.5k", "3.15k", "4k", "5k", "6.3k", "8k", "10k", "12.5k", "16k", "20k",
		};

		/// <summary>
		/// The band's centre frequency, e.g. "125", with "Hz" unless withoutUnits; empty for no
		/// band.
		/// </summary>
		public static string ToShortDescription(this MeterPluginRtaSelectedBand band, bool withoutUnits)
		{
			int index = (int)band - 1;
			if (index < 0 || index >= s_bandCentres.Length)
			{
				return string.Empty;
			}

			return withoutUnits ? s_bandCentres[index] : s_bandCentres[index] + "Hz";
		}
	}
}
