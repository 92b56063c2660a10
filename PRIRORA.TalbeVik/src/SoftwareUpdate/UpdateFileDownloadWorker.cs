/*
 * Downloads one update file as bytes, starting in the constructor, and reports progress and the
 * final result through two callbacks. Progress is passed on only when it does not go down.
 * Completion carries a success flag, an error message and the data; cancellation, errors and
 * timeouts report failure with an empty byte array. Exceptions from either callback are logged and
 * swallowed.
 */
using System;
using System.Diagnostics;
using System.Net;


namespace PRIRORA.TalbeVik.SoftwareUpdate
{
	internal sealed class UpdateFileDownloadWorker : SoftwareUpdateWorker
	{
		private DownloadProgressChangedCallback DownloadProgressChanged { get; }
		private DownloadDataCompletedCallback DownloadDataCompleted { get; }
		private int m_progressPercentage;


		private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(nameof(UpdateFileDownloadWorker), SourceLevels.Information);


		public UpdateFileDownloadWorker(
			SoftwareUpdateDownloader softwareUpdateDownloader,
			string fileName,
			DownloadProgressChangedCallback downloadProgressChanged,
			DownloadDataCompletedCallback downloadDataCompleted) : base(softwareUpdateDownloader)
		{
			m_progressPercentage = 0;
			DownloadProgressChanged = downloadProgressChanged;
			DownloadDataCompleted = downloadDataCompleted;
			// The file name is appended to the base address exactly as given.
			DownloadDataAsync(new Uri("https://downloads.updates.example/" + fileName));
		}


		protected override void DownloadDataCompletedImpl(DownloadDataCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				// Cancellation is checked before Error, so a cancelled request reports "Cancelled"
				// rather than any error message.
				TryInvokeDownloadDataCompleted(false, "Cancelled", Array.Empty<byte>());
				return;
			}
			
			if (e.Error != null)
			{
				TryInvokeDownloadDataCompleted(false, e.Error.Message, Array.Empty<byte>());
				return;
			}

			TryInvokeDownloadDataCompleted(true, string.Empty, e.Result);
		}

		private void TryInvokeDownloadDataCompleted(bool succeeded, string errorString, byte[] data)
		{
			try
			{
				DownloadDataCompleted(new DownloadDataCompletedData(succeeded, errorString, data));
			}
			catch (Exception exc)
			{
				s_trace.TraceEvent(TraceEventType.Error, "DownloadDataCompleted invocation failed with {0}", exc);
			}
		}


		protected override void DownloadProgressChangedImpl(DownloadProgressChangedEventArgs e)
		{
			try
			{
				// Keeps reported progress from going backwards: updates of 40 then 35 both report
				// 40.
				m_progressPercentage = Math.Max(m_progressPercentage, e.ProgressPercentage);
				DownloadProgressChanged(new DownloadProgressChangedData(m_progressPercentage));
			}
			catch (Exception exc)
			{
				s_trace.TraceEvent(TraceEventType.Error, $"{nameof(DownloadProgressChanged)} invocation failed with {{0}}", exc);
			}
		}


		protected override void DownloadTimedOutImpl()
		{
			try
			{
				// Timeouts use the same callback as completion, so callers see one result for each
				// download.
				DownloadDataCompleted(new DownloadDataCompletedData(false, "Timed out waiting for data.", Array.Empty<byte>()));
			}
			catch (Exception exc)
			{
				s_trace.TraceEvent(TraceEventType.Error, "DownloadDataCompleted invocation failed with {0}", exc);
			}
		}
	}
}
