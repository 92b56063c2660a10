using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Supporting or including this class for a show means that GFs with
    /// specific requirements for their Snapshot memento values,
    /// will be asked to remove mementoes from the snapshot (with the
    /// specific assumption that the mementos are on a downgrade, i.e.
    /// the showfile under downgrade is at an earlier version than the
    /// automation supports).  This will happen each time one of these GFs
    /// is downgraded, as we don't know if multiple GFs in a single show
    /// use the same storage.
    /// There will be an equivalent for upgrade and downgrade as they 
    /// could have differing behaviours.
    /// This class is instantiable but abstract as it may be being
    /// referred for inclusion in a database.
    /// </summary>
    /// <typeparam name="T">
    /// Create a ISnapshotStorageGenericStorageDowngraderElement that can look at/update memento
    /// values that this generic function places into a snapshot to prevent capability related
    /// issues with upgrade/downgrade to other show capabilities.
    /// </typeparam>
    public class SnapshotStorageGenericStorageDowngrader<T> : ISnapshotStorageGenericStorageDowngrader
        where T : ISnapshotStorageGenericStorageDowngraderElement, new()
    {
        /// <summary>
        /// One element per snapshot, so several snapshots can be downgraded at once without sharing
        /// state; the element lives only between DowngradeStarts and DowngradeEnds.
        /// </summary>
        private readonly Dictionary<ISnapshot, T> m_snapshotBeingDowngraded = new Dictionary<ISnapshot, T>();

        public void DowngradeStarts(ISnapshot snapshot)
        {
            // Dictionary.Add throws if this snapshot is already mid-downgrade, so DowngradeEnds
            // must run before the same snapshot starts again.
            m_snapshotBeingDowngraded.Add(snapshot, new T());
        }

        public void DowngradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento)
        {
            // Throws KeyNotFoundException unless DowngradeStarts was called for this snapshot
            // first.
            m_snapshotBeingDowngraded[snapshot].DowngradeMemento(automationVersion, memento);
        }

        public void DowngradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
        {
            // The element finishes its work before its entry is dropped; if DowngradeComplete
            // throws, the entry stays and a later DowngradeStarts for this snapshot will throw.
            m_snapshotBeingDowngraded[snapshot].DowngradeComplete(automationVersion, snapshot, upgradeDowngradeMetadata);
            m_snapshotBeingDowngraded.Remove(snapshot);
        }
    }
}
