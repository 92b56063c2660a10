/*
 * Keeps one settings file for the storages registered through Add, keyed by each function's
 * assigner id signature. A storage calls ValueChanged when its function's value changes, which
 * sets a shared flag. LoadValuesFromFile reads the whole file and applies each entry that has a
 * registered storage. SaveValuesToFile writes every registered function's ungrouped value.
 * PrepareForShutdown saves only if the flag is set, and both load and save clear it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// One settings file holding the ungrouped values of the functions registered with it, by
    /// function signature. Loading sets each registered function found in the file; a missing or
    /// unreadable file is reported and changes nothing.
    /// </summary>
    public class FileStorage
    {
        private readonly SeverityTraceSource m_trace;
        private readonly List<FileStorageGenericStorage> m_storages = new List<FileStorageGenericStorage>();
        /// <summary>
        /// Set from any thread without the lock; volatile so the shutdown check sees the latest
        /// write.
        /// </summary>
        private volatile bool m_valuesChanged;

        public FileStorage(SeverityTraceSource trace, string filePath)
        {
            m_trace = trace;
            FilePath = filePath;
        }

        public string FilePath { get; }

        public void Add(FileStorageGenericStorage storage)
        {
            // Add can run while load or save takes a snapshot, so both use this lock.
            lock (m_storages)
                m_storages.Add(storage);
        }

        internal void ValueChanged()
        {
            m_valuesChanged = true;
        }

        public void LoadValuesFromFile()
        {
            if (!File.Exists(FilePath))
            {
                Report(TraceEventType.Warning, $"No settings file \"{FilePath}\" to load.");
                return;
            }

            Dictionary<string, ValueEventArgs> values;
            try
            {
                using (var stream = File.OpenRead(FilePath))
                {
                    values = ValueEventArgsSerializer.Read<Dictionary<string, ValueEventArgs>>(stream);
                }
            }
            catch (Exception e)
            {
                Report(TraceEventType.Error, $"Failed to load settings file \"{FilePath}\": {e.Message}");
                return;
            }

            var applied = 0;
            // File entries with no registered storage are skipped, so the report can read, for
            // example, "Loaded 3 of 5".
            foreach (var storage in GetStorages())
            {
                if (values.TryGetValue(Signature(storage), out var value))
                {
                    // The storage sets its Loading flag here, so its StoreEvent does not mark the
                    // file as changed.
                    storage.ApplyLoadedValue(value);
                    applied++;
                }
            }

            // After a load the values match the file, so there is nothing to save.
            m_valuesChanged = false;
            Report(TraceEventType.Information, $"Loaded {applied} of {values.Count} settings from \"{FilePath}\".");
        }

        public void SaveValuesToFile()
        {
            // Signatures must be unique among the storages; a duplicate makes ToDictionary throw
            // here, outside the try.
            var values = GetStorages().ToDictionary(Signature, storage => storage.GenericFunction.CurrentUngroupedValue);
            // Writing to a temporary file and then moving it means a failed write leaves the
            // previous file whole.
            var tempPath = FilePath + ".tmp";
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                using (var stream = File.Create(tempPath))
                {
                    ValueEventArgsSerializer.Write(stream, values);
                }

                // The true argument overwrites an existing settings file.
                File.Move(tempPath, FilePath, true);
                // Cleared only on success, so after a failed save PrepareForShutdown still tries
                // again.
                m_valuesChanged = false;
                Report(TraceEventType.Information, $"Saved {values.Count} settings to \"{FilePath}\".");
            }
            catch (Exception e)
            {
                Report(TraceEventType.Error, $"Failed to save settings file \"{FilePath}\": {e.Message}");
            }
        }

        /// <summary>
        /// Saves the file if any value changed since it was last loaded or saved.
        /// </summary>
        public void PrepareForShutdown()
        {
            if (m_valuesChanged)
            {
                SaveValuesToFile();
            }
        }

        /// <summary>
        /// Moves a file left at an old path to the new one, unless a file is there already.
        /// </summary>
        public static void Move(string oldFilePath, string newFilePath)
        {
            try
            {
                // An existing file at the new path is never overwritten, and the old file is then
                // left where it is.
                if (File.Exists(oldFilePath) && !File.Exists(newFilePath))
                {
                    File.Move(oldFilePath, newFilePath);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to move \"{0}\" to \"{1}\": {2}", oldFilePath, newFilePath, e.Message);
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(FileStorage));

        private static string Signature(FileStorageGenericStorage storage) => storage.GenericFunction.GenericAssignerFunction.Id.SignatureString();

        private FileStorageGenericStorage[] GetStorages()
        {
            // Returns a copy, so the values are applied without holding the lock.
            lock (m_storages)
                return m_storages.ToArray();
        }

        private void Report(TraceEventType eventType, string message)
        {
            m_trace.TraceEvent(eventType, 0, message);
            // Each message goes to both the trace source and the console.
            Console.WriteLine(message);
        }
    }
}
