namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// The part of a memento file a function's value is kept in. Unknown is Unspecified.
    /// </summary>
    public enum FileStorageCategory
    {
        Unspecified = 0,
        Unknown = Unspecified,
    }
}
