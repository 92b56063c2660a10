using System;
using System.Collections.Generic;


namespace PRIRORA.TalbeVik.SoftwareUpdate
{
	/// <summary>
	/// Starts update checks and update file downloads, each on a worker of its own, and disposes of
	/// each worker when it has reported. The update hosts are the workers'; the
	/// CONTROLROOMCORE_UPDATE_HOST environment variable (e.g. "http://127.0.0.1:8080/") sends
	/// their requests, path and query unchanged, to another host for a run.
	/// </summary>
	public sealed class SoftwareUpdateDownloader : IDisposable
	{
		public const string UpdateHostEnvironmentVariable = "CONTROLROOMCORE_UPDATE_HOST";

		private readonly object m_workersLock = new object();
		private readonly List<SoftwareUpdateWorker> m_workers = new List<SoftwareUpdateWorker>();


		public void CheckForUpdate(SoftwareData softwareData, UpdateCheckCompletedCallback updateCheckCompleted)
		{
			lock (m_workersLock)
			{
				m_workers.Add(new UpdateFileCheckWorker(this, softwareData, updateCheckCompleted));
			}
		}


		public void DownloadUpdateFile(string fileName, DownloadProgressChangedCallback downloadProgressChanged, DownloadDataCompletedCallback downloadDataCompleted)
		{
			lock (m_workersLock)
			{
				m_workers.Add(new UpdateFileDownloadWorker(this, fileName, downloadProgressChanged, downloadDataCompleted));
			}
		}


		public void Dispose()
		{
			List<SoftwareUpdateWorker> workers;

			lock (m_workersLock)
			{
				workers = new List<SoftwareUpdateWorker>(m_workers);
				m_workers.Clear();
			}

			workers.ForEach(worker => worker.Dispose());
		}


		internal void DisposeOf(SoftwareUpdateWorker worker)
		{
			lock (m_workersLock)
			{
				m_workers.Remove(worker);
			}

			worker.Dispose();
		}


		internal static Uri ToUpdateHost(Uri uri)
		{
			var updateHost = Environment.GetEnvironmentVariable(UpdateHostEnvironmentVariable);
			return string.IsNullOrWhiteSpace(updateHost) ? uri : new Uri(new Uri(updateHost), uri.PathAndQuery);
		}
	}
}
