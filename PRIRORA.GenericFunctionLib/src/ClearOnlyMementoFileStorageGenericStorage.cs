using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Memento file storage whose function is cleared with the file but never saved in it.
    /// </summary>
    public class ClearOnlyMementoFileStorageGenericStorage : MementoFileStorageGenericStorage
    {
        public ClearOnlyMementoFileStorageGenericStorage(GenericFunction genericFunction, AssignerRegularity regularity, FileStorageCategory category)
            : base(genericFunction, regularity, category, true)
        {
        }
    }
}
