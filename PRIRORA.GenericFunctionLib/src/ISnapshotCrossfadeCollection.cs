/*
 * Collects snapshottables keyed by regularity, regular and auto section with a transition style,
 * then fires them all at a percentage.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public interface ISnapshotCrossfadeCollection
    {
        void Add(AssignerRegularity regularity, int regular, AutoSection section, ISnapshottable snapshottable, TransitionStyle transitionStyle);

        void FireAll(AssignerRegularity regularity, int regular, AutoSection section, TransitionStyle transitionStyle, double percent);
    }
}
