using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// Moves the log files that earlier runs left in the current log folder into a folder of
	/// their own under the archive folder, then deletes the oldest archived files until the
	/// archive fits its size. This run's own log file (the trace output) stays.
	/// </summary>
	public static class LogFileArchiver
	{
		private static string ArchiveDir => Path.Combine(SystemFilePaths.BaseLogFileDir, "Archive");

		public static void Init()
		{
			Directory.CreateDirectory(SystemFilePaths.CurrentLogFileDir);
			Directory.CreateDirectory(ArchiveDir);
		}

		/// <param name="maxBytes">The most the archive may hold after archiving.</param>
		/// <param name="doNotArchive">Names of log files to leave in place; null for none.</param>
		public static void ArchiveLogs(long maxBytes, List<string> doNotArchive)
		{
			var toArchive = new DirectoryInfo(SystemFilePaths.CurrentLogFileDir).GetFiles()
				.Where(file => file.FullName != Path.GetFullPath(SeverityTraceSource.OutputFilePath ?? string.Empty))
				.Where(file => doNotArchive == null || !doNotArchive.Contains(file.Name, StringComparer.OrdinalIgnoreCase))
				.ToList();

			if (toArchive.Count > 0)
			{
				var runArchiveDir = Path.Combine(ArchiveDir, toArchive.Max(file => file.LastWriteTime).ToString("yyyy-MM-dd_HH-mm-ss"));
				Directory.CreateDirectory(runArchiveDir);
				foreach (var file in toArchive)
				{
					try
					{
						file.MoveTo(Path.Combine(runArchiveDir, file.Name), true);
					}
					catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
					{
						s_trace.TraceEvent(TraceEventType.Warning, 0, "Could not archive log file {0}: {1}", file.FullName, ex.Message);
					}
				}

				s_trace.TraceEvent(TraceEventType.Information, 0, "Archived {0} log files to {1}", toArchive.Count, runArchiveDir);
			}

			TrimArchive(maxBytes);
		}

		private static void TrimArchive(long maxBytes)
		{
			var archive = new DirectoryInfo(ArchiveDir);
			long total = 0;
			foreach (var file in archive.GetFiles("*", SearchOption.AllDirectories).OrderByDescending(file => file.LastWriteTimeUtc))
			{
				total += file.Length;
				if (total > maxBytes)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "Archive over {0} bytes, deleting {1}", maxBytes, file.FullName);
					file.Delete();
				}
			}

			foreach (var directory in archive.GetDirectories().Where(directory => !directory.EnumerateFileSystemInfos().Any()))
			{
				directory.Delete();
			}
		}

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LogFileArchiver", SourceLevels.Information);
	}
}
