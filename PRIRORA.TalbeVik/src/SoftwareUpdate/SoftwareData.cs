namespace PRIRORA.TalbeVik.SoftwareUpdate
{
	/// <summary>
	/// What an update check tells the update server about the installed software.
	/// </summary>
	public sealed class SoftwareData
	{
		public SoftwareData(string os, string product, string version, string productUserGuid)
		{
			OS = os;
			Product = product;
			Version = version;
			ProductUserGuid = productUserGuid;
		}

		public string OS { get; }

		public string Product { get; }

		public string Version { get; }

		public string ProductUserGuid { get; }
	}
}
