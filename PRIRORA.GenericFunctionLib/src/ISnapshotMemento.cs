using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// One stored value in a snapshot, for the function its id names.
    /// </summary>
    public interface ISnapshotMemento
    {
        FunctionId FunctionId { get; }

        /// <summary>
        /// Whether both are for the same function; with excludeRegular, any regular of it.
        /// </summary>
        bool HasSameIdentity(ISnapshotMemento other, bool excludeRegular);
    }
}
