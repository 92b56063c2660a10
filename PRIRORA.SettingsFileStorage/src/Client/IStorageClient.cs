using System;

namespace PRIRORA.SettingsFileStorage.Client
{
    /// <summary>
    /// A part of the program whose settings a client registry keeps in its file: it gives its
    /// settings as a memento (of MementoType) and takes them back from one.
    /// </summary>
    public interface IStorageClient
    {
        string ClientName { get; }

        Type MementoType { get; }

        ClientMemento CreateMemento();

        void ApplyMemento(ClientMemento memento);

        /// <summary>
        /// Sets its settings back to their defaults.
        /// </summary>
        void Clear();
    }
}
