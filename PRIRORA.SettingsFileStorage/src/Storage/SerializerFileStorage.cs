using PRIRORA.SettingsFileStorage.Client;

namespace PRIRORA.SettingsFileStorage.Storage
{
    /// <summary>
    /// Writes a client registry's mementos to a file in one format and reads them back.
    /// </summary>
    public abstract class SerializerFileStorage
    {
        public abstract void Save(StorageClientRegistry clientRegistry, string filePath);

        public abstract void Load(StorageClientRegistry clientRegistry, string filePath);

        public abstract int GetFileVersion(StorageClientRegistry clientRegistry, string filePath);
    }
}
