/*
 * Keeps a process-wide map from assigner regularity to the default file id for memento file
 * storage, with every access taken under one lock. Registration is first-wins: registering a
 * regularity again is traced as an error and ignored. Lookups either report absence through TryGet
 * or fall back to FileStorageFileId.Generic with an error trace, so a regularity should be
 * registered before anything asks for its default.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib.GenericStorageLib
{
    public static class MementoFileStorageFileIdMap
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
            "MementoFileStorageFileIdMap",
            SourceLevels.Information);

        /// <summary>
        /// The dictionary itself is the lock object for registration and lookup.
        /// </summary>
        private static readonly Dictionary<AssignerRegularity, FileStorageFileId> s_regularityToFileIdType =
            new Dictionary<AssignerRegularity, FileStorageFileId>();

        public static void RegisterDefaultFileIdForRegularity(AssignerRegularity regularity, FileStorageFileId fileId)
        {
            lock (s_regularityToFileIdType)
            {
                // A second registration for the same regularity never overwrites the first file
                // id.
                if (!s_regularityToFileIdType.ContainsKey(regularity))
                {
                    s_regularityToFileIdType.Add(regularity, fileId);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                        "RegisterDefaultFileIdForRegularity: Attempt to register duplicate entry for {0}", regularity);
                }
            }
        }

        public static bool TryGetDefaultFileIdForRegularity(AssignerRegularity regularity, out FileStorageFileId fileId)
        {
            lock (s_regularityToFileIdType)
            {
                return s_regularityToFileIdType.TryGetValue(regularity, out fileId);
            }
        }

        /// <summary>
        /// Unlike the Try form, this never fails: an unknown regularity still yields a usable id.
        /// </summary>
        public static FileStorageFileId GetDefaultFileIdForRegularity(AssignerRegularity regularity)
        {
            if (!TryGetDefaultFileIdForRegularity(regularity, out var result))
            {
                // Fallback for an unregistered regularity, logged at Error level rather than
                // thrown.
                result = FileStorageFileId.Generic;
                s_trace.TraceEvent(TraceEventType.Error,
                    "GetDefaultFileIdForRegularity called with unregistered regularity {0}", regularity);
            }

            return result;
        }
    }
}
