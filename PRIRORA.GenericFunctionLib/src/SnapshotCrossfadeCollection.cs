/*
 * Groups snapshottables under a four-part key of regularity, regular, section and transition
 * style. FireAll sends one progress value to every member of one group. Both methods take the
 * dictionary's lock.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// The items a recall crossfades, grouped by regularity, regular, section and transition
    /// style, so each group can be fired at its own progress.
    /// </summary>
    public class SnapshotCrossfadeCollection : ISnapshotCrossfadeCollection
    {
        private readonly Dictionary<(AssignerRegularity, int, AutoSection, TransitionStyle), List<ISnapshottable>> m_groups =
            new Dictionary<(AssignerRegularity, int, AutoSection, TransitionStyle), List<ISnapshottable>>();

        public void Add(AssignerRegularity regularity, int regular, AutoSection section, ISnapshottable snapshottable, TransitionStyle transitionStyle)
        {
            lock (m_groups)
            {
                // A group is created on the first add for its key; the same snapshottable added
                // twice is fired twice.
                if (!m_groups.TryGetValue((regularity, regular, section, transitionStyle), out var group))
                {
                    m_groups.Add((regularity, regular, section, transitionStyle), group = new List<ISnapshottable>());
                }

                group.Add(snapshottable);
            }
        }

        public void FireAll(AssignerRegularity regularity, int regular, AutoSection section, TransitionStyle transitionStyle, double percent)
        {
            ISnapshottable[] group;
            lock (m_groups)
            {
                // A key that was never added is not an error: nothing fires.
                if (!m_groups.TryGetValue((regularity, regular, section, transitionStyle), out var found))
                {
                    return;
                }

                // Firing a copy keeps items added during firing, from any thread, out of the list
                // being walked, and the lock is not held while the items run.
                group = found.ToArray();
            }

            foreach (var snapshottable in group)
            {
                snapshottable.FirePercentage(percent);
            }
        }
    }
}
