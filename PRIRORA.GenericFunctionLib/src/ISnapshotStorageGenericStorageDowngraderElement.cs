using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// The work of one snapshot's downgrade: each memento, then completion.
    /// </summary>
    public interface ISnapshotStorageGenericStorageDowngraderElement
    {
        void DowngradeMemento(int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);

        void DowngradeComplete(int automationVersion, ISnapshot snapshot, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
    }
}
