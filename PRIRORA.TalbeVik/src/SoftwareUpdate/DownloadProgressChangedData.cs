namespace PRIRORA.TalbeVik.SoftwareUpdate
{
	/// <summary>
	/// How far an update file download has got, in percent.
	/// </summary>
	public sealed class DownloadProgressChangedData
	{
		public DownloadProgressChangedData(int progressPercentage)
		{
			ProgressPercentage = progressPercentage;
		}

		public int ProgressPercentage { get; }
	}
}
