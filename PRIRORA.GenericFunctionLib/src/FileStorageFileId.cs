namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// The memento file a function's values are kept in.
    /// </summary>
    public enum FileStorageFileId
    {
        Generic = 0,
    }
}
