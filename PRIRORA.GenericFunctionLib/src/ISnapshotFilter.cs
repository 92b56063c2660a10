namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Chooses the mementos a snapshot operation takes, on store, on recall or both.
    /// </summary>
    public interface ISnapshotFilter
    {
        FilterSetMode Mode { get; }

        bool Includes(ISnapshotMemento memento);
    }
}
