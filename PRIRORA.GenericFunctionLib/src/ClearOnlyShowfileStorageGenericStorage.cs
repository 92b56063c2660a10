/*
 * Fixes the base showfile storage's two boolean constructor flags to true and false, passing the
 * function and storage type straight through.
 */
namespace PRIRORA.GenericFunctionLib
{
    public class ClearOnlyShowfileStorageGenericStorage : ShowfileStorageGenericStorage
    {
        public ClearOnlyShowfileStorageGenericStorage(GenericFunction genericFunction, GenericStorageProjectItemType storageType)
            : base(genericFunction, storageType, true, false)
        {
        }
    }
}
