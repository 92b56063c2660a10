/*
 * Exposes a single read-only flag, AutoNullToCancelMasterChanges, to callers.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public interface ICanRequestAutoNullAsSlave
    {
        bool AutoNullToCancelMasterChanges { get; }
    }
}
