using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SettingsFileStorage.Storage;

namespace PRIRORA.SettingsFileStorage.Client
{
    /// <summary>
    /// The clients whose settings share one file, by the registry's name. Saving writes a memento
    /// of each client; loading gives each client the memento with its name.
    /// </summary>
    public class StorageClientRegistry
    {
        private readonly List<IStorageClient> m_clients = new List<IStorageClient>();
        private bool m_needToSave;

        public StorageClientRegistry(string name, string filePath)
        {
            Name = name;
            FilePath = filePath;
        }

        public string Name { get; }

        /// <summary>
        /// The file a request with no path of its own uses.
        /// </summary>
        public string FilePath { get; }

        public string AutosaveFilePath(string path) => (path ?? FilePath) + ".autosave";

        internal SerializerFileStorage Serializer { get; } = new XmlSerializerFileStorage();

        public IEnumerable<Type> CurrentClientMementoTypes => GetClients().Select(client => client.MementoType).Distinct();

        /// <summary>
        /// True when a client's settings changed since the file was last saved, loaded or cleared.
        /// </summary>
        public bool NeedToSave => m_needToSave;

        public void Register(IStorageClient client)
        {
            lock (m_clients)
                m_clients.Add(client);
        }

        /// <summary>
        /// Clients call this when their settings change, so the next background save writes them.
        /// </summary>
        public void SetNeedToSave()
        {
            m_needToSave = true;
        }

        public void ResetNeedToSave()
        {
            m_needToSave = false;
        }

        public ClientMementoList GenerateMementoList()
        {
            var list = new ClientMementoList();
            foreach (var client in GetClients())
            {
                var memento = client.CreateMemento();
                memento.ClientName = client.ClientName;
                list.Mementos.Add(memento);
            }

            return list;
        }

        public void ApplyMementoList(ClientMementoList mementoList)
        {
            foreach (var client in GetClients())
            {
                var memento = mementoList.Mementos.FirstOrDefault(candidate => candidate.ClientName == client.ClientName);
                if (memento != null)
                {
                    client.ApplyMemento(memento);
                }
            }

            m_needToSave = false;
        }

        public void ClearAll()
        {
            foreach (var client in GetClients())
            {
                client.Clear();
            }

            m_needToSave = false;
        }

        private IStorageClient[] GetClients()
        {
            lock (m_clients)
                return m_clients.ToArray();
        }
    }
}
