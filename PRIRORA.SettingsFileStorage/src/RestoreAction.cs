/*
 * Loads from the autosave file beside the given or default path and returns that path.
 */
using PRIRORA.SettingsFileStorage.Client;

namespace PRIRORA.SettingsFileStorage
{
    /// <summary>
    /// Loads the registry's last background save.
    /// </summary>
    internal class RestoreAction : StorageOperationAction
    {
        public override string Execute(StorageClientRegistry registry, string path)
        {
            // A null path uses FilePath, so with FilePath "s.xml" this reads "s.xml.autosave".
            var autosavePath = registry.AutosaveFilePath(path);
            registry.Serializer.Load(registry, autosavePath);
            return autosavePath;
        }
    }
}
