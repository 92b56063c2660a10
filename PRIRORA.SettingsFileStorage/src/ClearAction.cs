using PRIRORA.SettingsFileStorage.Client;

namespace PRIRORA.SettingsFileStorage
{
    /// <summary>
    /// Sets every client of the registry back to its defaults; no file is used.
    /// </summary>
    internal class ClearAction : StorageOperationAction
    {
        public override string Execute(StorageClientRegistry registry, string path)
        {
            registry.ClearAll();
            return string.Empty;
        }
    }
}
