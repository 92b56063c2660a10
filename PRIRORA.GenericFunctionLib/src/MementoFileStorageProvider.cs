using System.Collections.Generic;
using System.IO;
using PRIRORA.SettingsFileStorage;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// The program's memento file storages: one for each file id and category, each a client of
    /// the storage registry named after its file id, whose file is in the given folder. File
    /// operations on that registry load, save, autosave, restore and clear them.
    /// </summary>
    public class MementoFileStorageProvider : IMementoFileStorageProvider
    {
        public const int CurrentMementoVersion = 1;

        private readonly string m_directory;
        private readonly Dictionary<(FileStorageFileId, FileStorageCategory), MementoFileStorage> m_storages = new Dictionary<(FileStorageFileId, FileStorageCategory), MementoFileStorage>();

        public MementoFileStorageProvider(string directory)
        {
            m_directory = directory;
        }

        public MementoFileStorage GetMementoFileStorage(FileStorageFileId fileId, FileStorageCategory category)
        {
            lock (m_storages)
            {
                if (!m_storages.TryGetValue((fileId, category), out var storage))
                {
                    m_storages.Add((fileId, category), storage = new MementoFileStorage(fileId, category));
                    var registry = StorageManager.Instance.GetOrAddRegistry(fileId.ToString(), Path.Combine(m_directory, fileId + ".xml"));
                    registry.Register(new MementoFileStorageClient(storage, category, registry));
                }

                return storage;
            }
        }
    }
}
