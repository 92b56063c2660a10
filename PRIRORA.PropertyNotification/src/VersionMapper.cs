/*
 * Maps property paths, and hashes of paths, to the hash of their current path, using alias entries
 * read from VersionMappings.xml in the config directory. The constructor fills two tables: each
 * old path to its replacement, and each old path's hash back to that path. MapPathToHash follows
 * replacements until none is left and hashes the result. OldHashToNewHash turns a known old hash
 * back into its path and runs it through the same chain. Without the file both tables stay empty
 * and nothing is remapped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib.Hashing;

namespace PRIRORA.PropertyNotification
{
    public class VersionMapper
    {
        #region Types

        [Serializable]
        public class LookupEntry
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        #endregion Types

        #region Fields

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("VersionMapper");
        private readonly Dictionary<string, string> m_pathLookup = new Dictionary<string, string>();
        private readonly Dictionary<long, string> m_hashLookup = new Dictionary<long, string>();

        #endregion Fields

        #region Constructors

        public VersionMapper()
        {
            string path = SystemFilePaths.ConfigFileDir + Path.DirectorySeparatorChar + "VersionMappings.xml";
            try
            {
                if (File.Exists(path))
                {
                    XmlReader reader = new XmlTextReader(path) { XmlResolver = null };
                    XmlSerializer serializer = new XmlSerializer(typeof(List<LookupEntry>));
                    List<LookupEntry> lookupEntries = (List<LookupEntry>)serializer.Deserialize(reader);
                    reader.Close();
                    // Dictionary.Add throws on a repeated Key, or on two keys whose hashes
                    // collide; the catch below logs and rethrows, so the constructor fails.
                    foreach (LookupEntry entry in lookupEntries)
                    {
                        m_pathLookup.Add(entry.Key, entry.Value);
                        m_hashLookup.Add(HashingJuce.GetJuceHash(entry.Key), entry.Key);
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to load version mapping file: {0}", ex);
                throw;
            }
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        ///  Maps provided path to hash, taking into account any alias of the path. Returns the path hash even if no alias is found.
        /// </summary>
        public long MapPathToHash(string pathToMap)
        {
            string mappedPath = pathToMap;
            // Example: with entries A→B and B→C, "A" becomes "B" then "C", and the hash of "C" is
            // returned. pathToMap must not be null, since the dictionary lookup throws on a null
            // key.
            while (m_pathLookup.TryGetValue(mappedPath, out string replacement))
            {
                if (replacement == null)
                {
                    break;
                }
                mappedPath = replacement;
            }
            return HashingJuce.GetJuceHash(mappedPath);
        }

        /// <summary>
        /// In case the first hash wasn't on the right side of the mapping, this attempts to get around that.
        /// </summary>
        public long OldHashToNewHash(long hashId)
        {
            // A hash not found among old paths, including one that is already current, comes back
            // unchanged.
            if (m_hashLookup.ContainsKey(hashId))
            {
                string path = m_hashLookup[hashId];
                return MapPathToHash(path);
            }
            return hashId;
        }

        #endregion
    }
}
