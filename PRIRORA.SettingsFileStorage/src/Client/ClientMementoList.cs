using System.Collections.Generic;

namespace PRIRORA.SettingsFileStorage.Client
{
    /// <summary>
    /// What a client registry's file holds: one memento for each client.
    /// </summary>
    public class ClientMementoList
    {
        public List<ClientMemento> Mementos { get; set; } = new List<ClientMemento>();
    }
}
