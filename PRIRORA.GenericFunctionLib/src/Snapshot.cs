/*
 * Holds mementos in a plain list in insertion order. Add and AddList append without looking for an
 * existing memento of the same function, while RollUp and
 * RemoveAllMementosWhichMatchThisMementosIdentity replace or remove mementos by the identity the
 * mementos define. Clone copies the list but not the mementos, so both snapshots share the same
 * memento objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A set of stored function values: at most one memento for each function.
    /// </summary>
    public class Snapshot : ISnapshot, IEnumerable<ISnapshotMemento>
    {
        private readonly List<ISnapshotMemento> m_mementos = new List<ISnapshotMemento>();

        public void Add(ISnapshotMemento memento)
        {
            m_mementos.Add(memento);
        }

        public void AddList(IEnumerable<ISnapshotMemento> mementoes)
        {
            m_mementos.AddRange(mementoes);
        }

        public void RemoveList(IEnumerable<ISnapshotMemento> mementoes)
        {
            // Copying first lets a caller pass this snapshot itself without changing the list
            // while it is read; Remove drops only the first match for each memento.
            foreach (var memento in mementoes.ToArray())
            {
                m_mementos.Remove(memento);
            }
        }

        public void RemoveAllMementosWhichMatchThisMementosIdentity(ISnapshotMemento mementoToMatch)
        {
            // Identity here includes the regular, so mementos for other regulars of the same
            // function are kept.
            m_mementos.RemoveAll(memento => memento.HasSameIdentity(mementoToMatch, false));
        }

        public ISnapshotMemento FindWithSameIdentity(ISnapshotMemento memento, bool excludeRegular)
        {
            // Returns the first match in list order, or null when none matches.
            return m_mementos.FirstOrDefault(candidate => candidate.HasSameIdentity(memento, excludeRegular));
        }

        /// <summary>
        /// Takes in the mementos of rollSnap the filter includes: in combine mode only those of
        /// functions this snapshot has no memento for, otherwise in place of this snapshot's.
        /// </summary>
        public void RollUp(ISnapshot rollSnap, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs, bool excludeRegular, bool combineMode)
        {
            // A null filter takes every memento. The filtered set is copied before any change,
            // which matters when rollSnap is this snapshot. For example, in combine mode a memento
            // whose function already has one here is skipped. Without combine mode, the matching
            // mementos here are all removed and the incoming one is appended at the end.
            foreach (var memento in ((IEnumerable<ISnapshotMemento>)rollSnap).Where(memento => snapFilt == null || snapFilt.Includes(memento)).ToArray())
            {
                var existing = FindWithSameIdentity(memento, excludeRegular);
                if (existing == null || !combineMode)
                {
                    m_mementos.RemoveAll(candidate => candidate.HasSameIdentity(memento, excludeRegular));
                    m_mementos.Add(memento);
                }
            }
        }

        public object Clone()
        {
            var clone = new Snapshot();
            clone.AddList(m_mementos);
            return clone;
        }

        public IEnumerator<ISnapshotMemento> GetEnumerator() => m_mementos.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
