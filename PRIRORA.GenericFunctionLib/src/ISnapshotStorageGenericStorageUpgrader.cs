using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Upgrades the snapshot mementos registered with it: UpgradeStarts, then UpgradeMemento for each
    /// such memento of the snapshot, then UpgradeEnds.
    /// </summary>
    public interface ISnapshotStorageGenericStorageUpgrader
    {
        void UpgradeStarts(ISnapshot snapshot);

        void UpgradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);

        void UpgradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
    }
}
