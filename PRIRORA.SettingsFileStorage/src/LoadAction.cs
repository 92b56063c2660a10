/*
 * Loads the registry from the given file, or from its FilePath when the path is null, and returns
 * the path it used.
 */
using PRIRORA.SettingsFileStorage.Client;

namespace PRIRORA.SettingsFileStorage
{
    internal class LoadAction : StorageOperationAction
    {
        public override string Execute(StorageClientRegistry registry, string path)
        {
            path = path ?? registry.FilePath;
            registry.Serializer.Load(registry, path);
            return path;
        }
    }
}
