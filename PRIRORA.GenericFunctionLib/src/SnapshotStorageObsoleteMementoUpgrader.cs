using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Allows the GenericFunction platform to register a known upgrader for
    /// mementoes in the Snapshot Storage Generic Storage classes which have been
    /// renamed without notice, and for which no failure of restore is desired.
    ///
    /// Some GF/Kernel/PRIRORA functions change the name of a memento for a valid and
    /// important reason, but it never really belonged in the Snapshot in the
    /// first place, so for these cases it's best to upgrade versions without
    /// notice, but still keep track of the old names so conversions can happen
    /// silently, and not cause capableNeed failures with backwards/forwards
    /// compatibility on restores.
    /// </summary>
    public static class SnapshotStorageObsoleteMementoUpgrader
    {
        /// <summary>
        /// Collects every memento handed to it during one snapshot's upgrade and removes them all
        /// at the end, so obsolete entries vanish rather than being converted.
        /// </summary>
        private class ObsoleteUpdater : ISnapshotStorageGenericStorageUpgraderElement
        {
            private List<SnapshotStorageGenericStorage.SnapshotGenericStorageMemento> m_mementoes;

            public void UpgradeMemento(int automationVerion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento)
            {
                // The list is created lazily, so an upgrade that sees no matching memento
                // allocates nothing.
                if (m_mementoes == null)
                {
                    m_mementoes = new List<SnapshotStorageGenericStorage.SnapshotGenericStorageMemento>();
                }

                m_mementoes.Add(memento);
            }

            public void UpgradeComplete(int automationVersion, ISnapshot snapshot, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
            {
                // Nothing was collected, so the snapshot is left untouched.
                if (m_mementoes == null || m_mementoes.Count == 0)
                    return;

                snapshot.RemoveList(m_mementoes); // remove all the old mementoes associated with this update from the snapshot
            }
        }

        /// <summary>
        /// A single shared upgrader serves every registered obsolete name; it still keeps one
        /// ObsoleteUpdater per snapshot.
        /// </summary>
        private static readonly SnapshotStorageGenericStorageUpgrader<ObsoleteUpdater> s_updater = new SnapshotStorageGenericStorageUpgrader<ObsoleteUpdater>();

        /// <summary>
        /// Each older memento name available to be removed on a older -> newer showfile storage
        /// should be registered at automation start up, if the recommended method of showfile
        /// definition storage update is to silently remove the obsoleted storage.
        /// 
        /// Regularity is provided for compatibility with versions of AssignerEditor (to note that
        /// it won't be updated to not show noted regular mementos, but the automation will
        /// and SnapshotStorageGenericStorage will never save regular items at this time.
        /// </summary>
        public static void RegisterObsoleteMemento(string name, AssignerRegularity? regularity = null)
        {
            // Both registrations happen together, so the name is removed from snapshots on upgrade
            // and also marked deprecated in the assigner.
            SnapshotStorageGenericStorage.RegisterUpgrader(s_updater, name, regularity);
            Assigner.TheAssigner.DeprecateFunctionName(name);
        }
    }
}
