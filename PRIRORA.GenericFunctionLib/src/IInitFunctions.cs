/*
 * Two small contracts: a read-write linked partner function, and a provider returning memento file
 * storage per file id and category.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public interface IActionLinkable
    {
        GenericAssignerFunction LinkedPartner { get; set; }
    }

    public interface IMementoFileStorageProvider
    {
        MementoFileStorage GetMementoFileStorage(FileStorageFileId fileId, FileStorageCategory category);
    }
}
