using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Supporting or including this class for a show means that GFs with
    /// specific requirements for their Snapshot memento values,
    /// will be asked to convert mementoes in the snapshot (with the
    /// specific assumption that the mementos are on an upgrade, i.e.
    /// the showfile under upgrade is at a later version than the
    /// automation supports).  This will happen each time one of these GFs
    /// is upgraded, as we don't know if multiple GFs in a single show
    /// use the same storage.
    /// There will be an equivalent for upgrade and downgrade as they 
    /// could have differing behaviours.
    /// This class is instantiable but abstract as it may be being
    /// referred for inclusion in a database.
    /// </summary>
    /// <typeparam name="T">
    /// Create a ISnapshotStorageGenericStorageUpgraderElement that can look at/update memento
    /// values that this generic function places into a snapshot to provide show
    /// upgrade support.
    /// </typeparam>
    public class SnapshotStorageGenericStorageUpgrader<T> : ISnapshotStorageGenericStorageUpgrader
        where T : ISnapshotStorageGenericStorageUpgraderElement, new()
    {
        /// <summary>
        /// One element per snapshot, so several snapshots can be upgraded at once without sharing
        /// state; the element lives only between UpgradeStarts and UpgradeEnds.
        /// </summary>
        private readonly Dictionary<ISnapshot, T> m_snapshotBeingUpdated = new Dictionary<ISnapshot, T>();

        public void UpgradeStarts(ISnapshot snapshot)
        {
            // Dictionary.Add throws if this snapshot is already mid-upgrade, so UpgradeEnds must
            // run before the same snapshot starts again.
            m_snapshotBeingUpdated.Add(snapshot, new T());
        }

        public void UpgradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento)
        {
            // Throws KeyNotFoundException unless UpgradeStarts was called for this snapshot first.
            m_snapshotBeingUpdated[snapshot].UpgradeMemento(automationVersion, memento);
        }

        public void UpgradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
        {
            // The element finishes before its entry is dropped; if UpgradeComplete throws, the
            // entry stays and a later UpgradeStarts for this snapshot will throw.
            m_snapshotBeingUpdated[snapshot].UpgradeComplete(automationVersion, snapshot, upgradeDowngradeMetadata);
            m_snapshotBeingUpdated.Remove(snapshot);
        }
    }
}
