/*
 * Links one memento file storage to its file's storage registry. CreateMemento turns the storage's
 * values into signature and XML pairs stamped with the current memento version. ApplyMemento
 * parses those pairs back and hands the storage both the saved and the current version, and Clear
 * empties it. Any value change in the storage flags the registry as needing a save.
 */
using System;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.SettingsFileStorage.Client;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A memento file storage as a client of its file's storage registry.
    /// </summary>
    public class MementoFileStorageClient : IStorageClient
    {
        private readonly MementoFileStorage m_storage;

        public MementoFileStorageClient(MementoFileStorage storage, FileStorageCategory category, StorageClientRegistry registry)
        {
            m_storage = storage;
            // The category's text is this client's name within the registry.
            ClientName = category.ToString();
            m_storage.ValueChanged += (sender, e) => registry.SetNeedToSave();
        }

        public string ClientName { get; }

        public Type MementoType => typeof(MementoFileStorageClientMemento);

        public ClientMemento CreateMemento()
        {
            return new MementoFileStorageClientMemento
            {
                Version = MementoFileStorageProvider.CurrentMementoVersion,
                Values = m_storage.GetValuesForMemento()
                    .Select(value => new MementoFileStorageClientMemento.Entry { Signature = value.Key, Value = ValueEventArgsSerializer.ToXml(value.Value) }).ToList(),
            };
        }

        public void ApplyMemento(ClientMemento memento)
        {
            // The cast throws if the registry passes a memento of any other type.
            var mementoValues = (MementoFileStorageClientMemento)memento;
            // ToDictionary throws on two entries with the same signature; each XML string is
            // parsed back into a ValueEventArgs.
            var values = mementoValues.Values.ToDictionary(entry => entry.Signature, entry => ValueEventArgsSerializer.FromXml<ValueEventArgs>(entry.Value));
            // Both versions are passed together, leaving it to the storage to handle a memento
            // saved at a different version.
            m_storage.ApplyLoadDataFromMemento(values, mementoValues.Version, MementoFileStorageProvider.CurrentMementoVersion);
        }

        public void Clear()
        {
            m_storage.ClearData();
        }
    }
}
