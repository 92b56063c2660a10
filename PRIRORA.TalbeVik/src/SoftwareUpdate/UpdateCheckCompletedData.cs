using System.Net;


namespace PRIRORA.TalbeVik.SoftwareUpdate
{
	/// <summary>
	/// The result of an update check: OK with the update file's name, or another status with the error.
	/// </summary>
	public sealed class UpdateCheckCompletedData
	{
		public UpdateCheckCompletedData(HttpStatusCode httpStatusCode, string errorString, string updateFileName)
		{
			HttpStatusCode = httpStatusCode;
			ErrorString = errorString;
			UpdateFileName = updateFileName;
		}

		public HttpStatusCode HttpStatusCode { get; }

		public string ErrorString { get; }

		public string UpdateFileName { get; }
	}
}
