using System.Collections.Generic;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Loading files can come with data files that are saved from a previous software revisions. This manager's job
    /// is to call on any reasonable conversion objects that might be able to make sense of some possibly obsolete
    /// data.
    /// </summary>
    public class ObsoleteDataMigrationManager
    {
        private readonly List<MigrationScheme> m_registeredMigrationSchemes = new List<MigrationScheme>();
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
            "ObsoleteDataMigrationManager", System.Diagnostics.SourceLevels.Information);

        public void RegisterMigrationScheme(MigrationScheme migrationScheme)
        {
            m_registeredMigrationSchemes.Add(migrationScheme);
        }

        /// <summary>
        /// True when any scheme valid for this version maps the signature, even if the migration
        /// later fails.
        /// </summary>
        public bool MigrationRequired(string signature, int mementoVersion)
        {
            foreach (var migScheme in m_registeredMigrationSchemes)
            {
                if (migScheme.LowestMementoVersion <= mementoVersion &&
                    mementoVersion <= migScheme.HighestMementoVersion &&
                    migScheme.MigrationSchemeDict.ContainsKey(signature))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ask some migration scheme to adapt the orphan signatures to the new function signature and values and push them through.
        /// </summary>
        /// <returns>a new dictionary of migrated sigs and values</returns>
        public Dictionary<string, ValueEventArgs> GetMigratedMementoData(Dictionary<string, ValueEventArgs> orphanMementoSignaturesAndValues,
            IReadOnlyList<string> unassignedFunctionSignatures,
            int mementoVersion, int currentFileVersion)
        {
            var rv = new Dictionary<string, ValueEventArgs>();
            var migratedKeys = new Dictionary<string, ValueEventArgs>();

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose,
                $"GetMigratedMementoData called for saved ver={mementoVersion} our ver={currentFileVersion}");

            // One set shared across all schemes, so schemes registered earlier claim targets
            // first.
            var temporaryTargetFunctionsFeelingLonely = unassignedFunctionSignatures.ToHashSet();

            foreach (var migScheme in m_registeredMigrationSchemes)
            {
                if (migScheme.DataVersionValidForMigration(mementoVersion))
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                        $"GetMigratedMementoData triggered scheme \"{migScheme.Name}\"");

                    var migratedData = migScheme.MigrateData(orphanMementoSignaturesAndValues, temporaryTargetFunctionsFeelingLonely);
                    if (migratedData != null)
                    {
                        foreach (var sigAndVal in migratedData)
                        {
                            // Add would throw on a repeated signature, but the shared set removes
                            // filled targets so a signature is produced once.
                            rv.Add(sigAndVal.Signature, sigAndVal.Value);
                            migratedKeys.Add(sigAndVal.Signature, sigAndVal.Value);
                        }
                    }
                }

                // Announce migrated sigs to this scheme with its found orphans
                if (migratedKeys.Count == 0)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                        $"Scheme \"{migScheme.Name}\" GetMigratedMementoData returned no signatures");
                }
                else if (migratedKeys.Count < 30)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                        $"Scheme \"{migScheme.Name}\" GetMigratedMementoData returning signatures:");
                    foreach (var sig in migratedKeys.Keys)
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, sig);
                    }
                }
                else
                {
                    // too many to report at information level, just say how many at that level
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                        $"Returning signatures exceed 30 so will be traced as verbose.");

                    // put the signatures in verbose level
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose,
                        $"Scheme \"{migScheme.Name}\" GetMigratedMementoData returning signatures:");
                    foreach (var sig in migratedKeys.Keys)
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, sig);
                    }
                }
                // Reset per scheme so each scheme's report lists only its own results.
                migratedKeys.Clear();
            }

            return rv;
        }
    }
}
