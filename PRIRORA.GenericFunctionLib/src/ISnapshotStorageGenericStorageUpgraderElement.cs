using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// The work of one snapshot's upgrade: each memento, then completion.
    /// </summary>
    public interface ISnapshotStorageGenericStorageUpgraderElement
    {
        void UpgradeMemento(int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);

        void UpgradeComplete(int automationVersion, ISnapshot snapshot, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
    }
}
