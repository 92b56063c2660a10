/*
 * Keeps one logical file as a set of on-disk copies: the plain "name.ext" plus numbered
 * "name_N.ext" variants in the same directory. EnumerateExistingFileData finds the copies and
 * orders them highest version first, with the unnumbered copy last; Exists, Delete, Move and reads
 * all work from that list. A read hands each copy in turn to the caller's delegate and returns the
 * first non-null result. Copies that fail with a recognised corruption exception are moved into
 * the log directory before the next copy is tried. Writing is left to derived classes, which can
 * use GetNextVersionNumber and RemoveCorruptFile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Runtime.Serialization;

using PRIRORA.Severity;


namespace PRIRORA.TalbeVik.RobustFile
{
	public abstract class RobustFileBase
	{
		protected SeverityTraceSource TraceSource { get; }
		protected string FullFilePath { get; }

		protected int MaxNumCopies { get; }

		protected string Directory { get; }

		protected string FileName { get; }

		protected string FileExtension { get; }

		/// <summary>
		/// File-system access goes through these delegates, which the constructor binds to
		/// Directory.EnumerateFiles, File.Delete and File.Move.
		/// </summary>
		protected Func<string, string, IEnumerable<string>> EnumerateFiles { get; }

		protected Action<string> DeleteFile { get; }

		protected Action<string, string> MoveFile { get; }


		protected RobustFileBase(SeverityTraceSource severityTraceSource, string fullFilePath, int maxNumCopies)
		{
			TraceSource = severityTraceSource;
			FullFilePath = fullFilePath;

			// Zero or a negative count is rejected here.
			if (maxNumCopies < 1)
			{
				throw new ArgumentException("Invalid number of copies.", nameof(maxNumCopies));
			}

			MaxNumCopies = maxNumCopies;

			// A bare name such as "data.xml" yields an empty directory, so its copies are looked
			// for in the process's current directory.
			Directory = Path.GetDirectoryName(fullFilePath);

			if (string.IsNullOrEmpty(Directory))
			{
				// Fix up missing directory.
				Directory = Environment.CurrentDirectory;
			}

			// "C:\cfg\settings.xml" gives FileName "settings" and FileExtension ".xml"; a path
			// like ".xml" or one ending in a separator gives an empty name and throws.
			FileName = Path.GetFileNameWithoutExtension(fullFilePath);

			if (string.IsNullOrEmpty(FileName))
			{
				throw new ArgumentException("A file name must be provided.", nameof(fullFilePath));
			}

			FileExtension = Path.GetExtension(fullFilePath);

			EnumerateFiles = System.IO.Directory.EnumerateFiles;
			DeleteFile = File.Delete;
			MoveFile = File.Move;
		}


		public bool Exists()
		{
			try
			{
				// Any enumeration failure, for example a missing directory, is traced and reported
				// as false rather than thrown.
				return EnumerateExistingFileData().Count > 0;
			}
			catch (Exception e)
			{
				TraceSource.TraceEvent(TraceEventType.Error, $"Failed to enumerate directories: {e}");
				return false;
			}
		}


		public void Delete()
		{
			// Removes every copy, numbered and plain; a failing delete propagates and leaves the
			// copies already deleted gone.
			foreach (var file in EnumerateExistingFileData())
			{
				DeleteFile(file.FullFilePath);
			}
		}


		public void Move(string destFullFilePath)
		{
			var destDir = Path.GetDirectoryName(destFullFilePath);

			if (string.IsNullOrEmpty(destDir))
			{
				// Fix up missing directory.
				destDir = Directory;
			}

			var destFileName = Path.GetFileNameWithoutExtension(destFullFilePath);
			var destFileExt = Path.GetExtension(destFullFilePath);

			foreach (var file in EnumerateExistingFileData())
			{
				// Each copy keeps its suffix under the new name: moving "cfg_3.xml" to
				// "D:\new\app.json" gives "D:\new\app_3.json", and the plain copy becomes
				// "app.json".
				var filePathTest = Path.Combine(destDir, destFileName + (file.VersionNumber.HasValue ? $"_{file.VersionNumber}" : string.Empty) + destFileExt);

				TraceSource.TraceInformation($"Moving \"{file.FullFilePath}\" to \"{filePathTest}\"");

				MoveFile(file.FullFilePath, filePathTest);
			}
		}


		public T ReadData<T>(Func<string, T> readFile) where T : class
		{
			if (readFile == null)
			{
				throw new ArgumentNullException(nameof(readFile));
			}

			return ReadDataImpl(readFile, null);
		}


		public T ReadData<T>(Func<Stream, T> readData) where T : class
		{
			if (readData == null)
			{
				throw new ArgumentNullException(nameof(readData));
			}

			return ReadDataImpl(null, readData);
		}


		/// <summary>
		/// The public overloads pass exactly one non-null delegate, which picks between the
		/// path-based and the stream-based read.
		/// </summary>
		private T ReadDataImpl<T>(Func<string, T> readFile, Func<Stream, T> readData) where T : class
		{
			var existingFiles = EnumerateExistingFileData();

			if (existingFiles.Count == 0)
			{
				throw new FileNotFoundException("Cannot find robust file.", FullFilePath);
			}

			T data = null;

			// Copies are tried in sorted order, newest version first and plain copy last, so the
			// most recent readable copy wins.
			foreach (var file in existingFiles)
			{
				try
				{
					TraceSource.TraceInformation("Reading file '" + file.FullFilePath + "'.");

					if (readFile != null)
					{
						data = readFile(file.FullFilePath);
					}
					else if (readData != null)
					{
						// ReSharper disable once AssignNullToNotNullAttribute
						using (var stream = File.Open(file.FullFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							// The stream is read-only, shares reads only and is disposed before
							// the result is checked, so the delegate must finish reading inside
							// this call.
							data = readData(stream);
						}
					}
					else
					{
						throw new ArgumentException("A function must be provided.");
					}

					if (data == null)
					{
						// A null result is treated as corruption, so that copy goes through the
						// same removal path as a parse failure.
						throw new DataInvalidException("Data is missing.");
					}
				}
				catch (Exception exc)
				{
					// Exception expected for corrupt files.
					if (exc is FileCorruptException ||
						exc is DataInvalidException ||
						exc is XmlException ||
						exc is SerializationException)
					{
						// Only these four exception types mark a copy as corrupt; anything else,
						// such as an access error, rethrows and leaves the remaining copies
						// untried.
						TraceSource.TraceEvent(TraceEventType.Error, $"File '{file.FullFilePath}' read failed: {exc}");
						// Moving the bad copy away keeps later enumerations from finding it again.
						RemoveCorruptFile(file);

						// Stay in the for each loop.
						data = null;
					}
					else
					{
						throw;
					}
				}

				if (data != null)
				{
					break;
				}
			}

			if (data == null)
			{
				// Reached when every copy failed as corrupt, each having already been passed to
				// RemoveCorruptFile.
				throw new IOException("Cannot find valid data for robust file '" + FullFilePath + "'");
			}

			return data;
		}


		public void WriteData(Action<string> writeFile)
		{
			if (writeFile == null)
			{
				throw new ArgumentNullException(nameof(writeFile));
			}

			WriteDataImpl(writeFile, null);
		}


		public void WriteData(Action<Stream> writeData)
		{
			if (writeData == null)
			{
				throw new ArgumentNullException(nameof(writeData));
			}

			WriteDataImpl(null, writeData);
		}


		protected abstract void WriteDataImpl(Action<string> writeFile, Action<Stream> writeData);


		protected List<FileInfo> EnumerateExistingFileData()
		{
			var fileInfos = new List<FileInfo>();

			// The wildcard also matches names like "settings_backup.xml", so IsAdornedFileName
			// keeps only integer suffixes; int.TryParse accepts a sign, so "settings_-1.xml"
			// counts as version -1.
			fileInfos.AddRange(EnumerateFiles(Directory, FileName + "_*" + FileExtension)
				.ToList().Where(fullFilePath => IsAdornedFileName(fullFilePath, FileName))
				.Select(fullFilePath => new FileInfo(fullFilePath, ParseVersionNumber(fullFilePath, FileName))));

			fileInfos.AddRange(EnumerateFiles(Directory, FileName + FileExtension)
				.ToList().Select(fullFilePath => new FileInfo(fullFilePath)));

			// With versions 3, none and 7 the order becomes 7, 3, then the plain copy.
			fileInfos.Sort(new FileInfoVersionComparer());

			return fileInfos;
		}


		/// <summary>
		/// "C:\cfg\settings_12.xml" with "settings" loses the prefix to "_12", then the underscore
		/// to "12", and returns 12; anything that fails a step returns null.
		/// </summary>
		private static int? ParseVersionNumber(string fullFilePath, string unadornedFileName)
		{
			var fileName = Path.GetFileNameWithoutExtension(fullFilePath);

			if (string.IsNullOrEmpty(fileName))
			{
				return null;
			}

			if (!fileName.StartsWith(unadornedFileName))
			{
				return null;
			}

			fileName = fileName.Substring(unadornedFileName.Length);

			if (!fileName.StartsWith("_"))
			{
				return null;
			}

			fileName = fileName.Substring(1);

			if (int.TryParse(fileName, out var versionNumber))
			{
				return versionNumber;
			}

			return null;
		}


		protected static bool IsAdornedFileName(string fullFilePath, string unadornedFileName)
		{
			return ParseVersionNumber(fullFilePath, unadornedFileName).HasValue;
		}


		/// <summary>
		/// Returns one more than the highest version found, ignoring the plain copy: versions 2 and
		/// 5 give 6.
		/// </summary>
		protected static int GetNextVersionNumber(IReadOnlyList<FileInfo> fileInfos)
		{
			int? prevVersionNumber = null;

			foreach (var fileInfo in fileInfos)
			{
				if (fileInfo.VersionNumber.HasValue)
				{
					prevVersionNumber = prevVersionNumber.HasValue ? Math.Max(prevVersionNumber.Value, fileInfo.VersionNumber.Value) : fileInfo.VersionNumber;
				}
			}

			// With no numbered copy prevVersionNumber stays null, null + 1 is still null, and the
			// result falls back to 1.
			return prevVersionNumber + 1 ?? 1;
		}


		/// <summary>
		/// Identity is the path, compared ordinally, together with the version number.
		/// </summary>
		[DebuggerDisplay("FullFilePath = {FullFilePath}, Version = {VersionNumber}")]
		protected readonly struct FileInfo : IEquatable<FileInfo>
		{
			public string FullFilePath { get; }
			public int? VersionNumber { get; }

			public FileInfo(string fullFilePath, int? versionNumber = null)
			{
				FullFilePath = fullFilePath;
				VersionNumber = versionNumber;
			}


			[Obfuscation(Exclude = true, Feature = "renaming")]
			public override bool Equals(object obj)
			{
				return obj is FileInfo info ? Equals(info) : false;
			}


			[Obfuscation(Exclude = true, Feature = "renaming")]
			public bool Equals(FileInfo other)
			{
				return FullFilePath.Equals(other.FullFilePath, StringComparison.Ordinal) &&
						VersionNumber.Equals(other.VersionNumber);
			}


			[Obfuscation(Exclude = true, Feature = "renaming")]
			public override int GetHashCode()
			{
				unchecked
				{
					// Folds both fields into one hash; unchecked lets the multiply wrap instead of
					// throwing on overflow.
					var hash = 27;
					hash = (13 * hash) + FullFilePath.GetHashCode();
					hash = (13 * hash) + VersionNumber.GetHashCode();
					return hash;
				}
			}

			public static bool operator ==(FileInfo left, FileInfo right)
			{
				return left.Equals(right);
			}

			public static bool operator !=(FileInfo left, FileInfo right)
			{
				return !(left == right);
			}
		}

		protected class FileInfoVersionComparer : IComparer<FileInfo>
		{
			/// <summary>
			/// A negative result puts x first: numbered copies come before unnumbered ones and
			/// larger versions before smaller ones, and two unnumbered copies compare equal.
			/// </summary>
			int IComparer<FileInfo>.Compare(FileInfo x, FileInfo y)
			{
				if (!x.VersionNumber.HasValue)
				{
					return y.VersionNumber.HasValue ? 1 : 0;
				}

				if (!y.VersionNumber.HasValue)
				{
					return x.VersionNumber.HasValue ? -1 : 0;
				}

				if (x.VersionNumber.Value > y.VersionNumber.Value)
				{
					return -1;
				}

				if (x.VersionNumber.Value < y.VersionNumber.Value)
				{
					return 1;
				}

				return 0;
			}
		}

		protected void RemoveCorruptFile(FileInfo corruptFileInfo)
		{
			TraceSource.TraceEvent(TraceEventType.Warning, "Removing corrupt file '" + corruptFileInfo.FullFilePath + "'");

			try
			{
				// For version 3 of "settings.xml" this builds "<local timestamp to the
				// second>_Corrupted_settings_3.xml.log" in the current log directory.
				var fileName = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture) + "_Corrupted_" + FileName;

				if (corruptFileInfo.VersionNumber.HasValue)
				{
					fileName += $"_{corruptFileInfo.VersionNumber}";
				}

				fileName += FileExtension + ".log";

				MoveFile(corruptFileInfo.FullFilePath, Path.Combine(SystemFilePaths.CurrentLogFileDir, fileName));
			}
			catch (Exception e)
			{
				// A failed move is only traced, so reading continues while the corrupt copy stays
				// in place.
				TraceSource.TraceEvent(TraceEventType.Error, $"Cannot remove corrupt file '{corruptFileInfo.FullFilePath}': {e}");
			}
		}
	}
}
