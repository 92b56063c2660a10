using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PRIRORA.UtilsLib.FileRotate
{
	/// <summary>
	/// One event that can occur relating to a file used in file rotation.
	/// </summary>
	/// <remarks>
	/// For all events which relate to read or write operations, only the sequence number matters for ordering.
	/// </remarks>
	public enum FileEvent
	{
		SuccessfulRead,
		SuccessfulWrite,
		SuccessfulDelete,
		FailedRead,
		FailedWrite,
		FailedDelete,
	}

	/// <summary>
	/// Represents an event occurred on a file.
	/// </summary>
	public class FileEventRecord
	{
		/// <summary>
		/// A global number used to make events self-ordering ignoring time.
		/// </summary>
		// Done as a static property to be able to lock, somewhat preserving order over threads.
		private static uint s_sequenceNumberSeed = 1;
		private static readonly object s_lock = new object();
		/// <summary>
		/// Each call returns a distinct, increasing value, even across threads. The ordering of all
		/// records depends on this.
		/// </summary>
		private static uint NextSequenceNumber
		{
			get
			{
				lock (s_lock)
				{
					return s_sequenceNumberSeed++;
				}
			}
		}

		/// <summary>
		/// The sequence number of the event in context of all others.
		/// </summary>
		public uint SequenceNumber { get; }

		/// <summary>
		/// The name of the file involved in the event.
		/// </summary>
		public string FilePath { get; }

		/// <summary>
		/// The event.
		/// </summary>
		public FileEvent Event { get; }

		/// <summary>
		/// The time at which the event occurred.
		/// </summary>
		public DateTime Time { get; }

		public FileEventRecord(string filePath, FileEvent @event, DateTime? time = null)
		{
			PriroraAssert.Assert(filePath != null);

			FilePath = filePath;
			Event = @event;
			// The sequence number is taken at construction, not when the record is stored, so a
			// record built earlier on another thread can carry a lower number.
			SequenceNumber = NextSequenceNumber;
			Time = time ?? DateTime.Now;
		}

		public override string ToString()
		{
			return new StringBuilder()
				.Append(Event)
				.Append(" ")
				.Append($"[seq: {SequenceNumber}]")
				.Append($"[{FilePath}]")
				.Append($"[{Time}]")
				.ToString();
		}
	}

	/// <summary>
	/// Logs the events that can occur relating to a file used in file rotation.
	/// </summary>
	public sealed class FileEventsLog
	{
		private readonly Dictionary<FileEvent, LinkedList<FileEventRecord>> m_events;

		public FileEventsLog()
		{
			m_events = Enum.GetValues(typeof(FileEvent)).Cast<FileEvent>().ToDictionary(
				fileEvent => fileEvent,
				_ => new LinkedList<FileEventRecord>());
		}

		public FileEventsLog(FileEventsLog eventsLog)
		{
			// Only the dictionary is copied. The copy shares the same LinkedList instances, so
			// events stored in either log appear in both.
			m_events = new Dictionary<FileEvent, LinkedList<FileEventRecord>>(eventsLog.m_events);
		}

		/// <summary>
		/// All events in the event log, in order of happening; from the very first to the most current.
		/// </summary>
		public FileEventRecord[] AllEvents
		{
			get
			{
				lock (m_events)
				{
					// Records from every list are merged and ordered by sequence number, because
					// each list holds only one event kind.
					return m_events.Values
						.SelectMany(records => records)
						.OrderBy(record => record.SequenceNumber)
						.ToArray();
				}
			}
		}

		/// <summary>
		/// The most recent event in the event log.
		/// </summary>
		public FileEventRecord MostRecentEvent
		{
			get
			{
				lock (m_events)
				{
					return m_events.Values
						.Select(records => records.Count > 0 ? records.Last : null)
						.WhereNotNull()
						.Select(linkedListNode => linkedListNode.Value)
						.OrderByDescending(record => record.SequenceNumber)
						.FirstOrDefault();
				}
			}
		}

		public FileEventRecord GetMostRecentRecordOfEvent(FileEvent @event)
		{
			lock (m_events)
			{
				LinkedList<FileEventRecord> records = m_events[@event];
				return records.Count == 0 ? null : records.Last.Value;
			}
		}

		public FileEventRecord GetLeastRecentRecordOfEvent(FileEvent @event)
		{
			lock (m_events)
			{
				LinkedList<FileEventRecord> records = m_events[@event];
				return records.Count == 0 ? null : records.First.Value;
			}
		}

		public bool HasEvent(FileEvent fileEvent)
		{
			lock (m_events)
			{
				return m_events[fileEvent].Count > 0;
			}
		}

		public int EventCount
		{
			get
			{
				lock (m_events)
				{
					// This counts event kinds, which is always the number of FileEvent values, not
					// the number of stored records.
					return m_events.Count;
				}
			}
		}

		public void StoreEvent(FileEventRecord newEvent)
		{
			lock (m_events)
			{
				// This re-enters the lock already held on this thread, which Monitor allows.
				FileEventRecord recentEvent = MostRecentEvent;
				// Equal numbers are accepted. Only a strictly lower number than the latest stored
				// record is rejected.
				if (recentEvent != null && recentEvent.SequenceNumber > newEvent.SequenceNumber)
				{
					throw new ArgumentException(string.Format(
						"Sequence number ({0}) of event to be stored is lower than that of last event in the history ({1}).",
						newEvent.SequenceNumber, recentEvent.SequenceNumber), nameof(newEvent));
				}

				m_events[newEvent.Event].AddLast(newEvent);
			}
		}
	}

	/// <summary>
	/// Implements rotating files.
	/// </summary>
	public sealed class FileRotator
	{
		private readonly IComposesSequencedFilePaths m_filePathsComposer;
		private readonly TraceSource m_traceSource;
		private readonly RotatedFileStatus[] m_rotatedFileStatuses;

		public FileRotator(IComposesSequencedFilePaths filePathsComposer, uint cycledFileCount, TraceSource traceSource)
		{
			PriroraAssert.Assert(filePathsComposer != null, "filePathsComposer != null");
			PriroraAssert.Assert(cycledFileCount != 0, "cycledFileCount > 0");
			PriroraAssert.Assert(traceSource != null, "traceSource != null");

			m_filePathsComposer = filePathsComposer;
			m_traceSource = traceSource;
			m_rotatedFileStatuses = new RotatedFileStatus[cycledFileCount];

			for (uint i = 0; i < cycledFileCount; i++)
			{
				m_rotatedFileStatuses[i] = new RotatedFileStatus(m_traceSource);
			}
		}

		public void InitialiseFromExistingSequenceNumbers()
		{
			int i = 0;
			// The newest distinct sequence numbers fill the slots in descending order. Any numbers
			// beyond the slot count are ignored, and slots with no number stay unset.
			foreach (ulong sequenceNumber in m_filePathsComposer.ExistingSequenceNumbers.Distinct()
				.OrderByDescending(sequenceNumber => sequenceNumber).Take(m_rotatedFileStatuses.Length))
			{
				m_rotatedFileStatuses[i++].UpdateSequenceNumber(sequenceNumber);
			}
		}

		public IEnumerable<RotatedFileStatus> AllFilesStatuses
		{
			get
			{
				// Return clones
				return m_rotatedFileStatuses.Select(fileStatus => new RotatedFileStatus(fileStatus)).ToArray();
			}
		}

		public T ReadFromRotatedFile<T>(RotatedFileReadOperation<T> fileReadOperation, out ulong readSequenceNumber,
			out string readFilePath) where T : class
		{
			PriroraAssert.Assert(fileReadOperation != null);

			// Only files that are in use and not corrupt are tried, newest first. The first
			// successful read wins.
			RotatedFileStatus[] validStatuses = m_rotatedFileStatuses.OrderByDescendingSequenceNumber()
				.Where(fileStatus => !fileStatus.IsCorrupt).ToArray();

			T result = fileReadOperation.MakeReadAttempts(validStatuses, m_filePathsComposer, out readSequenceNumber,
				out readFilePath);
			// Corruption is reevaluated after the read attempts, so files that just failed to read
			// are deleted here. A file is unset only if its delete succeeds; otherwise it stays
			// marked as corrupt.
			m_rotatedFileStatuses.Where(rfs => rfs.IsCorrupt).ForEach(rfs =>
			{
				string filePath = m_filePathsComposer.ComposeFilePath(rfs.CurrentSequenceNumber.Value);

				m_traceSource.TraceEvent(TraceEventType.Warning, 0,
					"File rotator file '{0}' detected as corrupt: deleting", filePath);

				if (fileReadOperation.DeleteFile(rfs, filePath))
				{
					rfs.UpdateSequenceNumber(null);
				}
			});

			return result;
		}

		public bool WriteToRotatedFile<T>(RotatedFileWriteOperation<T> fileWriteOperation) where T : class
		{
			PriroraAssert.Assert(fileWriteOperation != null);

			// A corrupt file whose number equals the write's number is reused, so the rewrite
			// lands on the same slot.
			RotatedFileStatus writeStatus = m_rotatedFileStatuses
				.FirstOrDefault(rfs => rfs.IsCorrupt && rfs.CurrentSequenceNumber.Value == fileWriteOperation.SequenceNumber);
			if (writeStatus == null)
				writeStatus = m_rotatedFileStatuses.OrderByPreferenceForWriting().FirstOrDefault();

			PriroraAssert.Assert(writeStatus != null);
			bool fileEndWasRetrievedCorrupt = writeStatus.IsCorrupt;
			ulong? originalSequenceNumber = writeStatus.CurrentSequenceNumber;

			bool result = fileWriteOperation.MakeWriteAttempts(writeStatus, m_filePathsComposer);
			if (!result)
				return false;

			ulong? updatedSequenceNumber = writeStatus.CurrentSequenceNumber;
			// When the slot now holds a new number, the file for the old number is no longer
			// tracked and is deleted. If the slot was empty or the number is unchanged, nothing is
			// deleted.
			if (originalSequenceNumber != null && updatedSequenceNumber != null &&
			    updatedSequenceNumber != originalSequenceNumber &&
			    (fileEndWasRetrievedCorrupt || result))
			{
				string filePath = m_filePathsComposer.ComposeFilePath(originalSequenceNumber.Value);
				m_traceSource.TraceEvent(TraceEventType.Information, 0,
					"File rotator file '{0}' going out of rotation: deleting", filePath);
				fileWriteOperation.DeleteFile(writeStatus, filePath);
			}

			return result;
		}
	}

	public static class FileStatusExtensions
	{
		/// <summary>
		/// Orders file statuses so that the ones with highest sequence number come first. File statuses with no
		/// sequence numbers are skipped outright.
		/// </summary>
		/// <param name="fileStatuses">File statuses to order.</param>
		/// <returns>Ordered file statuses.</returns>
		public static IEnumerable<RotatedFileStatus> OrderByDescendingSequenceNumber(
			this IEnumerable<RotatedFileStatus> fileStatuses)
		{
			return fileStatuses
				.Where(fileStatus => fileStatus.CurrentSequenceNumber != null)
				.OrderByDescending(fileStatus => fileStatus.CurrentSequenceNumber.Value);
		}

		/// <summary>
		/// Orders file statuses so that they can be promptly written to with any new data. Empty file statuses come
		/// first, then corrupt file statuses, then healthy file statuses in ascending sequence order.
		/// </summary>
		/// <param name="fileStatuses">File statuses to order.</param>
		/// <returns>Ordered file statuses.</returns>
		public static IEnumerable<RotatedFileStatus> OrderByPreferenceForWriting(
			this IEnumerable<RotatedFileStatus> fileStatuses)
		{
			var groupedByInUse = fileStatuses.GroupBy(fileStatus => fileStatus.CurrentSequenceNumber != null)
				.ToArray();
			// Unset slots come first, so new files fill free slots before any existing file is
			// overwritten.
			IGrouping<bool, RotatedFileStatus> notInUseStatuses = groupedByInUse.FirstOrDefault(g => !g.Key);
			if (notInUseStatuses != null)
				foreach (RotatedFileStatus rfs in notInUseStatuses)
					yield return rfs;

			IGrouping<bool, RotatedFileStatus> inUseStatuses = groupedByInUse.FirstOrDefault(g => g.Key);
			if (inUseStatuses == null)
				yield break;

			var groupedByCorrupt = inUseStatuses.GroupBy(fileStatus => fileStatus.IsCorrupt)
				.ToArray();

			IGrouping<bool, RotatedFileStatus> corruptStatuses = groupedByCorrupt.FirstOrDefault(g => g.Key);
			if (corruptStatuses != null)
				foreach (RotatedFileStatus rfs in corruptStatuses)
					yield return rfs;

			IGrouping<bool, RotatedFileStatus> healthyStatuses = groupedByCorrupt.FirstOrDefault(g => !g.Key);
			if (healthyStatuses == null)
				yield break;

			// Among healthy files the oldest sequence number comes first, so it is the one rotated
			// out.
			foreach (RotatedFileStatus rfs in healthyStatuses.OrderBy(fs => fs.CurrentSequenceNumber.Value))
				yield return rfs;
		}

		public static IEnumerable<RotatedFileStatus> OrderByLeastRecentlyRead(
			this IEnumerable<RotatedFileStatus> fileStatuses)
		{
			// Files never read successfully are dropped from the result, not placed first.
			return fileStatuses.Select(fs => new { readEvent = fs.EventsLog.GetLeastRecentRecordOfEvent(FileEvent.SuccessfulRead), fs })
				.Where(pair => pair.readEvent != null)
				.OrderBy(pair => pair.readEvent.SequenceNumber)
				.Select(pair => pair.fs);
		}
	}

	/// <summary>
	/// A base class for file operations that relate to file rotation.
	/// </summary>
	public abstract class RotatedFileOperation
	{
		/// <summary>
		/// The trace source used for the operation's messages. When null, nothing is traced.
		/// </summary>
		public TraceSource TraceSource { get; set; }

		private Func<string, bool> FileExistsFunc { get; }
		private Action<string> DeleteFileFunc { get; }

		protected RotatedFileOperation(Func<string, bool> fileExists, Action<string> deleteFile)
		{
			FileExistsFunc = fileExists;
			DeleteFileFunc = deleteFile;
		}

		internal bool DeleteFile(RotatedFileStatus status, string filePath)
		{
			try
			{
				// A missing file counts as deleted. If the existence check itself throws, the file
				// is also treated as deleted and deletion is not attempted.
				if (!FileExistsFunc(filePath))
					return true;
			}
			catch (Exception ex)
			{
				TraceMessage(TraceEventType.Error,
					"File rotator failed to check existence of '{0}' with {1}", filePath, ex);
				return true;
			}

			try
			{
				TraceMessage(TraceEventType.Information, "File rotator deleting '{0}'", filePath);
				DeleteFileFunc(filePath);
				status.LogEventNow(FileEvent.SuccessfulDelete, filePath);
				return true;
			}
			catch (Exception ex)
			{
				TraceMessage(TraceEventType.Error, "File rotator failed to delete '{0}' with {1}", filePath, ex);
				status.LogEventNow(FileEvent.FailedDelete, filePath);
				return false;
			}
		}

		protected void TraceMessage(TraceEventType eventType, string format, params object[] args)
		{
			TraceSource?.TraceEvent(eventType, 0, format, args);
		}
	}

	/// <summary>
	/// Encapsulates an operation of reading from a number of rotated files.
	/// </summary>
	/// <typeparam name="T">The data type that reading operation returns.</typeparam>
	public class RotatedFileReadOperation<T> : RotatedFileOperation
	{
		private readonly Func<string, T> m_readFromFile;

		public RotatedFileReadOperation(Func<string, T> readFromFile, Func<string, bool> fileExists, Action<string> deleteFile)
			: base(fileExists, deleteFile)
		{
			m_readFromFile = readFromFile;
		}

		/// <summary>
		/// If every attempt fails, or no file is in use, readSequenceNumber is 0, readFilePath is
		/// empty, and default(T) is returned.
		/// </summary>
		internal T MakeReadAttempts(IEnumerable<RotatedFileStatus> validStatuses, IComposesSequencedFilePaths filePathsComposer,
			out ulong readSequenceNumber, out string readFilePath)
		{
			// Try to read from non-null sequence numbers only
			foreach (RotatedFileStatus status in validStatuses.Where(fs => fs.CurrentSequenceNumber != null))
			{
				string currentFilePath = filePathsComposer.ComposeFilePath(status.CurrentSequenceNumber.Value);

				TraceMessage(TraceEventType.Verbose, "File rotation attempting read from '{0}'", currentFilePath);
				try
				{
					T result = m_readFromFile(currentFilePath);
					status.LogEventNow(FileEvent.SuccessfulRead, currentFilePath);
					readSequenceNumber = status.CurrentSequenceNumber.Value;
					readFilePath = currentFilePath;
					return result;
				}
				catch (Exception ex)
				{
					TraceMessage(TraceEventType.Error, "File rotation failed to read from '{0}' with {1}",
						currentFilePath, ex);
					// Logging a failed read after any successful write marks this status corrupt.
					status.LogEventNow(FileEvent.FailedRead, currentFilePath);
				}
			}

			readSequenceNumber = 0;
			readFilePath = string.Empty;
			return default(T);
		}
	}

	/// <summary>
	/// Encapsulates an operation of writing to one of several rotated files.
	/// </summary>
	/// <typeparam name="T">The data type that writing operation uses.</typeparam>
	public class RotatedFileWriteOperation<T> : RotatedFileOperation
	{
		private readonly T m_data;
		private readonly Func<T, string, bool> m_writeToFile;
		public ulong SequenceNumber { get; }

		public RotatedFileWriteOperation(T data, ulong sequenceNumber, Func<T, string, bool> writeToFile,
			Func<string, bool> fileExists, Action<string> deleteFile)
			: base(fileExists, deleteFile)
		{
			PriroraAssert.Assert(writeToFile != null);
			m_data = data;
			m_writeToFile = writeToFile;
			SequenceNumber = sequenceNumber;
		}

		internal bool MakeWriteAttempts(RotatedFileStatus status,
			IComposesSequencedFilePaths sequencedFilePathsComposer)
		{
			string filePath = sequencedFilePathsComposer.ComposeFilePath(SequenceNumber);
			// Any existing file at the target path is removed first. If that removal fails,
			// nothing is written.
			if (!DeleteFile(status, filePath))
				return false;

			try
			{
				if (m_writeToFile(m_data, filePath))
				{
					TraceMessage(TraceEventType.Information, "File rotator wrote to '{0}'", filePath);
					// The number is updated before the event is logged, so the status is in use
					// when SuccessfulWrite is recorded.
					status.UpdateSequenceNumber(SequenceNumber);
					status.LogEventNow(FileEvent.SuccessfulWrite, filePath);
					return true;
				}
				TraceMessage(TraceEventType.Error, "File rotator failed to write to '{0}'", filePath);
			}
			catch (Exception ex)
			{
				TraceMessage(TraceEventType.Error, "File rotator failed to write to '{0}' with {1}", filePath, ex);
			}

			// Both a false return and an exception end up here. The slot keeps its previous
			// number.
			status.LogEventNow(FileEvent.FailedWrite, filePath);
			return false;
		}
	}

	/// <summary>
	/// Composes the file paths of the files a <see cref="FileRotator"/> operates with from their sequence numbers.
	/// </summary>
	public interface IComposesSequencedFilePaths
	{
		/// <summary>
		/// The list of sequence numbers for rotated files that were found to be existing.
		/// </summary>
		IEnumerable<ulong> ExistingSequenceNumbers { get; }

		/// <summary>
		/// Composes a file path corresponding to the sequence number provided.
		/// </summary>
		/// <param name="sequenceNumber">Sequence number for the file path to be composed for.</param>
		/// <returns>Composed file path.</returns>
		string ComposeFilePath(ulong sequenceNumber);
	}

	/// <summary>
	/// A class to keep status of a rotated file.
	/// </summary>
	public sealed class RotatedFileStatus
	{
		private readonly TraceSource m_traceSource;

		public RotatedFileStatus(TraceSource traceSource)
		{
			m_traceSource = traceSource;
			EventsLog = new FileEventsLog();
		}

		public RotatedFileStatus(RotatedFileStatus other)
		{
			m_traceSource = other.m_traceSource;
			// The copy shares event lists with the original, so later events on either are visible
			// in both.
			EventsLog = new FileEventsLog(other.EventsLog);
			CurrentSequenceNumber = other.CurrentSequenceNumber;
		}

		public ulong? CurrentSequenceNumber { get; private set; }

		internal void UpdateSequenceNumber(ulong? value)
		{
			string currentValue = CurrentSequenceNumber != null ? CurrentSequenceNumber.Value.ToString(CultureInfo.InvariantCulture) : "<unset>";
			string newValue = value != null ? value.Value.ToString(CultureInfo.InvariantCulture) : "<unset>";
			m_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Replacing sequence number {0} with {1}.", currentValue, newValue);
			CurrentSequenceNumber = value;
		}

		public FileEventsLog EventsLog { get; }

		/// <summary>
		/// A file is corrupt only while it is in use and its latest failed read is newer than its
		/// latest successful write.
		/// </summary>
		public bool IsCorrupt
		{
			get
			{
				if (CurrentSequenceNumber == null)
					return false;

				FileEventRecord mostRecentReadFailure = EventsLog.GetMostRecentRecordOfEvent(FileEvent.FailedRead);
				if (mostRecentReadFailure == null)
					return false;

				FileEventRecord mostRecentSuccessfulWrite = EventsLog.GetMostRecentRecordOfEvent(FileEvent.SuccessfulWrite);
				return mostRecentSuccessfulWrite == null ||
					   mostRecentSuccessfulWrite.SequenceNumber < mostRecentReadFailure.SequenceNumber;
			}
		}

		public bool LogEventNow(FileEvent fileEvent, string filePath)
		{
		    FileEventRecord newEvent = new FileEventRecord(filePath, fileEvent, DateTime.Now);
            EventsLog.StoreEvent(newEvent);
            return true;
        }
	}
}
