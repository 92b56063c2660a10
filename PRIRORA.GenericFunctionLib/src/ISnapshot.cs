/*
 * A cloneable collection of snapshot mementos that adds, removes and finds mementos by identity
 * and rolls another snapshot into itself through a filter.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// IgnoreListHandling tells protobuf-net to serialise implementers as contracts, not as lists,
    /// although they hold many mementos.
    /// </summary>
    [ProtoContract(IgnoreListHandling = true)]
    public interface ISnapshot : ICloneable
    {
        void Add(ISnapshotMemento memento);

        void RollUp(ISnapshot rollSnap, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs, bool excludeRegular, bool combineMode);

        ISnapshotMemento FindWithSameIdentity(ISnapshotMemento memento, bool excludeRegular);

        void AddList(IEnumerable<ISnapshotMemento> mementoes);

        void RemoveList(IEnumerable<ISnapshotMemento> mementoes);

        void RemoveAllMementosWhichMatchThisMementosIdentity(ISnapshotMemento mementoToMatch);
    }
}
