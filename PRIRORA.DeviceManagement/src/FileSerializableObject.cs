/*
 * Base for objects kept as XML files. LoadFromFile deserializes the file, or falls back to a new T
 * when the file is absent or cannot be read. SaveToFile writes a temporary file and then moves it
 * over the target.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using PRIRORA.Severity;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// An object kept in an XML file. A missing or unreadable file loads as a new object.
    /// </summary>
    public abstract class FileSerializableObject<T> where T : FileSerializableObject<T>, new()
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FileSerializableObject");
        /// <summary>
        /// Statics of a generic type exist once per closed type, so each T gets its own serializer,
        /// built once.
        /// </summary>
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(T));

        public static T LoadFromFile(string path)
        {
            try
            {
                // An absent file returns a new T without logging. Only failures while opening or
                // parsing are traced.
                if (File.Exists(path))
                {
                    using (var stream = File.OpenRead(path))
                    {
                        return (T)s_serializer.Deserialize(stream);
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to read {path}: {e.Message}");
            }
            return new T();
        }

        public void SaveToFile(string path)
        {
            // Creates any missing folders on the path and does nothing when they already exist.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Serializing into a side file first means a failure while writing leaves the existing
            // file untouched. The move with overwrite then replaces it in one step.
            var temporaryPath = path + ".tmp";
            using (var stream = File.Create(temporaryPath))
            {
                s_serializer.Serialize(stream, this);
            }
            File.Move(temporaryPath, path, true);
        }
    }
}
