/*
 * Saves to the given path, or to FilePath when the path is null, and returns the path written.
 */
using System.IO;
using PRIRORA.SettingsFileStorage.Client;

namespace PRIRORA.SettingsFileStorage
{
    internal class SaveAction : StorageOperationAction
    {
        public override string Execute(StorageClientRegistry registry, string path)
        {
            path = path ?? registry.FilePath;
            // Makes the target folder first. An existing one is left as is.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            registry.Serializer.Save(registry, path);
            return path;
        }
    }
}
