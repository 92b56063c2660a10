using PRIRORA.SettingsFileStorage.Client;

namespace PRIRORA.SettingsFileStorage
{
    /// <summary>
    /// What a file operation does to a client registry; returns the path it used.
    /// </summary>
    internal abstract class StorageOperationAction
    {
        /// <param name="path">The file to use; null for the registry's own file.</param>
        public abstract string Execute(StorageClientRegistry registry, string path);
    }
}
