using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Downgrades the snapshot mementos registered with it: DowngradeStarts, then DowngradeMemento for each
    /// such memento of the snapshot, then DowngradeEnds.
    /// </summary>
    public interface ISnapshotStorageGenericStorageDowngrader
    {
        void DowngradeStarts(ISnapshot snapshot);

        void DowngradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);

        void DowngradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
    }
}
