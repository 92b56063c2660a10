using System.IO;
using PRIRORA.SettingsFileStorage.Client;

namespace PRIRORA.SettingsFileStorage
{
    /// <summary>
    /// Saves to the registry's autosave file, and only when something changed; returns an empty
    /// path when nothing needed saving.
    /// </summary>
    internal class BackgroundAutoSaveAction : StorageOperationAction
    {
        public override string Execute(StorageClientRegistry registry, string path)
        {
            if (!registry.NeedToSave)
            {
                return string.Empty;
            }

            var autosavePath = registry.AutosaveFilePath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(autosavePath)));
            registry.Serializer.Save(registry, autosavePath);
            return autosavePath;
        }
    }
}
