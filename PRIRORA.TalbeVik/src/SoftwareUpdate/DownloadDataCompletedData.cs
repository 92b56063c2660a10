namespace PRIRORA.TalbeVik.SoftwareUpdate
{
	/// <summary>
	/// The end of an update file download: the file's bytes, or the error.
	/// </summary>
	public sealed class DownloadDataCompletedData
	{
		public DownloadDataCompletedData(bool succeeded, string errorString, byte[] data)
		{
			Succeeded = succeeded;
			ErrorString = errorString;
			Data = data;
		}

		public bool Succeeded { get; }

		public string ErrorString { get; }

		public byte[] Data { get; }
	}
}
