using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// An iteration of our memento saved data may come with different formats for values, different
    /// interpretations of range, or perhaps functions have been deprecated and replaced with new ones.
    /// A migration scheme implementation is designed to deal specifically with migrating from one
    /// memento format to another.
    /// </summary>
    public abstract class MigrationScheme
    {
        /// <summary>
        /// Shared by all derived schemes because it is static.
        /// </summary>
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
            "MigrationScheme", System.Diagnostics.SourceLevels.Information);

        public abstract string Name { get; }

        // Derived classes override to do the specific job of migrating a value to its upgraded version.
        public abstract bool UpgradeValue(ValueEventArgs oldValue,
            FunctionId newFuncId, out ValueEventArgs newValue);

        /// <summary>
        /// Inclusive bounds of the memento versions this scheme accepts.
        /// </summary>
        public int LowestMementoVersion { get; protected set; }
        public int HighestMementoVersion { get; protected set; }

        /// <summary>
        /// Maps an old saved signature to the function that replaces it.
        /// </summary>
        public Dictionary<string, FunctionId> MigrationSchemeDict { get; }

        protected MigrationScheme(Dictionary<string, FunctionId> migrationSchemeDict)
        {
            MigrationSchemeDict = migrationSchemeDict;
        }

        /// <summary>
        /// Removes each filled target from the shared set, so a later orphan or scheme mapping to
        /// the same target is skipped; first mapping wins.
        /// </summary>
        public List<SignatureAndValue> MigrateData(
               Dictionary<string, ValueEventArgs> orphanMementoSignaturesAndVals,
               HashSet<string> unassignedFunctionSignaturesHashSet)
        {
            var rv = new List<SignatureAndValue>();

            foreach (var keyVal in orphanMementoSignaturesAndVals)
            {
                if (MigrationSchemeDict.TryGetValue(keyVal.Key, out var newFuncId))
                {
                    if (unassignedFunctionSignaturesHashSet.Contains(newFuncId.SignatureString()))
                    {
                        // A false return from UpgradeValue drops that saved value and leaves the
                        // target free for another mapping.
                        if (UpgradeValue(keyVal.Value, newFuncId, out var newValue))
                        {
                            // Migrate and get ready to apply
                            rv.Add(new SignatureAndValue(newFuncId.SignatureString(), newValue));
                            unassignedFunctionSignaturesHashSet.Remove(newFuncId.SignatureString());
                        }
                        else
                        {
                            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, "Value is invalid for key " + keyVal.Key);
                        }
                    }
                    else
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, "No target signature found matching " + newFuncId.SignatureString());
                    }
                }
            }

            return rv;
        }

        /// <summary>
        /// Inclusive on both ends: with bounds 3 and 5, versions 3, 4 and 5 qualify.
        /// </summary>
        public bool DataVersionValidForMigration(int mementoVersion)
        {
            if (mementoVersion >= LowestMementoVersion && mementoVersion <= HighestMementoVersion)
            {
                return true;
            }
            return false;
        }
    }
}
