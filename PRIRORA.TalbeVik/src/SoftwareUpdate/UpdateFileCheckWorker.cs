/*
 * Asks the update service whether a newer version exists and reports the answer through one
 * UpdateCheckCompleted callback. The request starts in the constructor with OS, product, version
 * and user GUID in the query string. The reply is picked apart by plain string search for
 * statusCode and body. Every local failure is reported as BadRequest with a message; an OK reply
 * passes the body on as the update file name.
 */
using System;
using System.Diagnostics;
using System.Net;


namespace PRIRORA.TalbeVik.SoftwareUpdate
{
	internal sealed class UpdateFileCheckWorker : SoftwareUpdateWorker
	{
		private UpdateCheckCompletedCallback UpdateCheckCompleted { get; }

		private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(nameof(UpdateFileCheckWorker), SourceLevels.Information);


		public UpdateFileCheckWorker(
			SoftwareUpdateDownloader softwareUpdateDownloader,
			SoftwareData softwareData,
			UpdateCheckCompletedCallback updateCheckCompleted) : base(softwareUpdateDownloader)
		{
			UpdateCheckCompleted = updateCheckCompleted;

			// The callback is stored before the download starts, so it is already set when any
			// completion or timeout arrives.
			DownloadStringAsync(new Uri(
				"https://api.updates.example/software/latest?" +
				"os=" + softwareData.OS +
				"&product=" + softwareData.Product +
				"&version=" + softwareData.Version +
				"&guid=" + softwareData.ProductUserGuid));
		}


		protected override void DownloadStringCompletedImpl(DownloadStringCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				TryInvokeUpdateCheckCompleted(HttpStatusCode.BadRequest, "Request was cancelled.", string.Empty);
				return;
			}

			if (e.Error != null)
			{
				TryInvokeUpdateCheckCompleted(HttpStatusCode.BadRequest, e.Error.Message, string.Empty);
				return;
			}

			// Checks run in order, and the first failure reports BadRequest with an empty file
			// name and stops.
			if (!TryParseJson(e.Result, out var httpStatusString, out var bodyString))
			{
				TryInvokeUpdateCheckCompleted(HttpStatusCode.BadRequest, "Failed to parse response.", string.Empty);
				return;
			}

			if (String.IsNullOrEmpty(httpStatusString))
			{
				TryInvokeUpdateCheckCompleted(HttpStatusCode.BadRequest, "No response status code found.", string.Empty);
				return;
			}

			if (String.IsNullOrEmpty(bodyString))
			{
				TryInvokeUpdateCheckCompleted(HttpStatusCode.BadRequest, "No response body found.", string.Empty);
				return;
			}

			// Enum.TryParse takes names or numbers, so "200" maps to OK and "404" to NotFound.
			if (!Enum.TryParse(httpStatusString, out HttpStatusCode httpStatusCode))
			{
				TryInvokeUpdateCheckCompleted(HttpStatusCode.BadRequest, "Failed to parse HTTP status code.", string.Empty);
				return;
			}

			if (httpStatusCode == HttpStatusCode.OK)
			{
				TryInvokeUpdateCheckCompleted(HttpStatusCode.OK, string.Empty, bodyString);
			}
			else
			{
				// For a non-OK status the body text is reported as the error message, with no file
				// name.
				TryInvokeUpdateCheckCompleted(httpStatusCode, bodyString, string.Empty);
			}
		}


		/// <summary>
		/// Reads the reply by string search, not a JSON parser. Example: {"statusCode": 200,
		/// "body": "app.zip"} yields "200", read from after the key up to the next comma, and
		/// app.zip, read from after "body": up to the next brace with spaces and quotes trimmed. A
		/// body containing '}' is cut short, and a null reply throws inside the try, so it returns
		/// false.
		/// </summary>
		private static bool TryParseJson(string json, out string httpStatusString, out string bodyString)
		{
			httpStatusString = string.Empty;
			bodyString = string.Empty;

			try
			{
				const string statusCodeKey = "\"statusCode\":";
				var statusCodeStartIndex = json.IndexOf(statusCodeKey, StringComparison.OrdinalIgnoreCase);

				if (statusCodeStartIndex < 0)
				{
					return false;
				}

				statusCodeStartIndex += statusCodeKey.Length;
				var statusCodeEndIndex = json.IndexOf(',', statusCodeStartIndex);

				if (statusCodeEndIndex < 0)
				{
					return false;
				}

				if (statusCodeStartIndex >= statusCodeEndIndex)
				{
					return false;
				}

				httpStatusString = json.Substring(statusCodeStartIndex, statusCodeEndIndex - statusCodeStartIndex).Trim();

				const string bodyKey = "\"body\":";
				// The body key is searched only after the status value, so a body key placed
				// before statusCode is not found.
				var bodyStartIndex = json.IndexOf(bodyKey, statusCodeEndIndex, StringComparison.OrdinalIgnoreCase);

				if (bodyStartIndex < 0)
				{
					return false;
				}

				bodyStartIndex += bodyKey.Length;
				var bodyEndIndex = json.IndexOf('}', bodyStartIndex);

				if (bodyEndIndex < 0)
				{
					return false;
				}

				if (bodyStartIndex >= bodyEndIndex)
				{
					return false;
				}

				bodyString = json.Substring(bodyStartIndex, bodyEndIndex - bodyStartIndex).Trim().Trim("\"".ToCharArray());
				return true;
			}
			catch (Exception exc)
			{
				s_trace.TraceEvent(TraceEventType.Error, "TryParseJson failed with {0}", exc);
				return false;
			}
		}


		/// <summary>
		/// Callback exceptions are logged and swallowed so they cannot escape into the WebClient
		/// completion event.
		/// </summary>
		private void TryInvokeUpdateCheckCompleted(HttpStatusCode httpStatusCode, string errorString, string updateFileName)
		{
			try
			{
				UpdateCheckCompleted(new UpdateCheckCompletedData(httpStatusCode, errorString, updateFileName));
			}
			catch (Exception exc)
			{
				s_trace.TraceEvent(TraceEventType.Error, "UpdateCheckCompleted invocation failed with {0}", exc);
			}
		}


		/// <summary>
		/// A timeout is reported as RequestTimeout with no file name.
		/// </summary>
		protected override void DownloadTimedOutImpl()
		{
			try
			{
				UpdateCheckCompleted(new UpdateCheckCompletedData(HttpStatusCode.RequestTimeout, "Timed out waiting for data.", string.Empty));
			}
			catch (Exception exc)
			{
				s_trace.TraceEvent(TraceEventType.Error, "UpdateCheckCompleted invocation failed with {0}", exc);
			}
		}
	}
}
