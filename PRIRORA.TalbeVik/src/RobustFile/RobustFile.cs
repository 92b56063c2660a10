/*
 * Writes data as numbered copies of one logical file and keeps only the newest few. The static
 * helpers each build a throwaway RobustFile for one call. WriteDataImpl picks the next version
 * number, writes FileName_N plus the extension through a caller-supplied action, and then deletes
 * surplus copies. Reading, existence checks and moving are inherited from RobustFileBase.
 */
using System;
using System.Diagnostics;
using System.IO;

using PRIRORA.Severity;


namespace PRIRORA.TalbeVik.RobustFile
{
	public sealed class RobustFile : RobustFileBase
	{
		/// <summary>
		/// Keeps two copies unless told otherwise; every instance logs through the one static trace
		/// source.
		/// </summary>
		public RobustFile(string fullFilePath, int maxNumCopies = 2) : base(s_trace, fullFilePath, maxNumCopies)
		{
		}


		public static bool Exists(string fullFilePath)
		{
			return new RobustFile(fullFilePath).Exists();
		}


		public static void Delete(string fullFilePath)
		{
			new RobustFile(fullFilePath).Delete();
		}


		/// <summary>
		/// The destination is checked before the source is opened, so an existing destination stops
		/// the move with an IOException and leaves the source alone.
		/// </summary>
		public static void Move(string sourceFullFilePath, string destFullFilePath)
		{
			var destRobustFile = new RobustFile(destFullFilePath);

			if (destRobustFile.Exists())
			{
				throw new IOException("Destination file already exists.");
			}

			var sourceRobustFile = new RobustFile(sourceFullFilePath);

			sourceRobustFile.Move(destFullFilePath);
		}


		public static T ReadData<T>(string fullFilePath, Func<string, T> readFile) where T : class
		{
			return new RobustFile(fullFilePath).ReadData(readFile);
		}


		public static T ReadData<T>(string fullFilePath, Func<Stream, T> readData) where T : class
		{
			return new RobustFile(fullFilePath).ReadData(readData);
		}


		public static void WriteData(string fullFilePath, Action<string> writeFile)
		{
			new RobustFile(fullFilePath).WriteData(writeFile);
		}


		public static void WriteData(string fullFilePath, int maxNumCopies, Action<string> writeFile)
		{
			new RobustFile(fullFilePath, maxNumCopies).WriteData(writeFile);
		}


		public static void WriteData(string fullFilePath, Action<Stream> writeData)
		{
			new RobustFile(fullFilePath).WriteData(writeData);
		}


		public static void WriteData(string fullFilePath, int maxNumCopies, Action<Stream> writeData)
		{
			new RobustFile(fullFilePath, maxNumCopies).WriteData(writeData);
		}


		protected override void WriteDataImpl(Action<string> writeFile, Action<Stream> writeData)
		{
			// Directory can be empty for a bare file name; creation is then skipped, and
			// Path.Combine below yields just the file name.
			if (!string.IsNullOrEmpty(Directory) && !System.IO.Directory.Exists(Directory))
			{
				System.IO.Directory.CreateDirectory(Directory);
			}

			var existingFileInfos = EnumerateExistingFileData();
			var nextVersionNumber = GetNextVersionNumber(existingFileInfos);
			// For example, FileName "data", next version 5 and extension ".xml" give "data_5.xml"
			// inside Directory.
			var filePath = Path.Combine(Directory, $"{FileName}_{nextVersionNumber}{FileExtension}");
			TraceSource.TraceInformation("Writing file '" + filePath + "'.");

			// If both actions are given, writeFile wins and writeData is ignored; the stream
			// version opens the file exclusively, truncates any existing file, and disposes the
			// stream after the callback returns.
			if (writeFile != null)
			{
				writeFile(filePath);
			}
			else if (writeData != null)
			{
				// ReSharper disable once AssignNullToNotNullAttribute
				using (var stream = File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					writeData(stream);
				}
			}
			else
			{
				// Thrown before anything is written, but any directory created above stays.
				throw new ArgumentException("An action must be provided.");
			}

			// The new file joins the list before sorting, so it counts against MaxNumCopies like
			// the older copies.
			existingFileInfos.Add(new FileInfo(filePath, nextVersionNumber));
			existingFileInfos.Sort(new FileInfoVersionComparer());

			// Remove old files.
			for (var i = existingFileInfos.Count; i > MaxNumCopies; --i)
			{
				var index = i - 1;

				// A failed delete is only logged as a warning, so a write that succeeded is never
				// reported as failed because of cleanup.
				try
				{
					TraceSource.TraceInformation("Deleting old file version '" + existingFileInfos[index].FullFilePath + "'.");
					DeleteFile(existingFileInfos[index].FullFilePath);
				}
				catch (Exception e)
				{
					TraceSource.TraceEvent(TraceEventType.Warning, $"Could not delete file '{existingFileInfos[index].FullFilePath}': {e}");
				}
			}
		}


		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(RobustFile), System.Diagnostics.SourceLevels.Information);
	}
}
