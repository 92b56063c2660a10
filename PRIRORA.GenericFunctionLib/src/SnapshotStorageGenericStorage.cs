using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Storage of a function's value in snapshots: Store puts the value in a snapshot, Recall takes
    /// it back, either at once or, through a crossfade collection, as the crossfade fires. The
    /// value may also be automated dynamically, by an entity the storage automator builds.
    /// </summary>
    public class SnapshotStorageGenericStorage : StorageGenericStorage, ISnapshottable
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SnapshotStorageGenericStorage));

        private static readonly List<(string Name, AssignerRegularity? Regularity, ISnapshotStorageGenericStorageUpgrader Upgrader)> s_upgraders =
            new List<(string, AssignerRegularity?, ISnapshotStorageGenericStorageUpgrader)>();
        private static IGenericStorageAutomator s_automator;

        protected readonly AutoSection m_autoSection;
        /// <summary>
        /// The memento last recalled; null when the snapshot had none for this function.
        /// </summary>
        protected SnapshotGenericStorageMemento m_currentMemento;
        /// <summary>
        /// The memento a relative update changes.
        /// </summary>
        protected SnapshotGenericStorageMemento m_editMemento;
        protected bool m_somethingToFire;

        private readonly bool? m_dynamicallyAutomateValue;
        private IAutomatedEntity m_automatedEntity;
        private bool m_automatedEntityBuilt;

        public SnapshotStorageGenericStorage(GenericFunction genericFunction, AutoSection autoSection, bool? dynamicallyAutomateValue = null)
            : base(genericFunction)
        {
            m_autoSection = autoSection;
            m_dynamicallyAutomateValue = dynamicallyAutomateValue;
        }

        /// <summary>
        /// The automation engine's hook; without one no value is dynamically automated.
        /// </summary>
        public static void SetAutomator(IGenericStorageAutomator automator)
        {
            s_automator = automator;
        }

        internal static int? PlaybackThreadId => s_automator?.PlaybackThreadId;

        /// <summary>
        /// The entity automating this value; null when it is not dynamically automated.
        /// </summary>
        public IAutomatedEntity AutomatedEntity
        {
            get
            {
                if (!m_automatedEntityBuilt && s_automator != null && GenericFunction.GenericAssignerFunction != null)
                {
                    m_automatedEntityBuilt = true;
                    var automate = m_dynamicallyAutomateValue ?? (s_automator.RegularityShouldBeAutomatedByDefault(GenericFunction.GenericAssignerFunction.Regularity)
                        && s_automator.AutoSectionShouldBeAutomatedByDefault(m_autoSection));
                    m_automatedEntity = automate ? s_automator.BuildAutomatedEntity(this) : null;
                }

                return m_automatedEntity;
            }
        }

        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
            var entity = valueOrigin == FunctionNewValueOrigin.Unknown ? AutomatedEntity : null;
            if (entity != null && entity.InWrite())
            {
                entity.AddEvent(ungroupedVal);
            }
        }

        /// <summary>
        /// Puts the current value in the snapshot, in place of any memento of this function.
        /// </summary>
        public void Store(ISnapshot snapshot)
        {
            var memento = new SnapshotGenericStorageMemento(this, GetUngroupedValueToUse());
            snapshot.RemoveAllMementosWhichMatchThisMementosIdentity(memento);
            snapshot.Add(memento);
        }

        /// <summary>
        /// Takes the value back from the snapshot (the init value where it has none): at once, or
        /// through the crossfade collection as the crossfade fires.
        /// </summary>
        public void Recall(ISnapshot snapshot, ISnapshotCrossfadeCollection crossfadeCollection = null, SnapshotFilterArgs filterArgs = null)
        {
            m_currentMemento = snapshot.FindWithSameIdentity(new SnapshotGenericStorageMemento(this, null), false) as SnapshotGenericStorageMemento;
            m_somethingToFire = true;
            if (crossfadeCollection != null)
            {
                AddToCrossfadeCollection(crossfadeCollection, filterArgs);
            }
            else
            {
                FirePercentage(1.0);
            }
        }

        /// <summary>
        /// Carries the change made since the last recall into the snapshot being edited.
        /// </summary>
        public void UpdateEditSnapshot(ISnapshot editSnapshot)
        {
            m_editMemento = editSnapshot.FindWithSameIdentity(new SnapshotGenericStorageMemento(this, null), false) as SnapshotGenericStorageMemento;
            RelativeUpdate(editSnapshot);
        }

        /// <summary>
        /// A value that is not scaled takes the current value as it is.
        /// </summary>
        protected virtual void RelativeUpdate(ISnapshot snapShot)
        {
            if (m_editMemento != null)
            {
                m_editMemento.Value = GetUngroupedValueToUse();
            }
            else
            {
                snapShot.Add(m_editMemento = new SnapshotGenericStorageMemento(this, GetUngroupedValueToUse()));
            }
        }

        /// <summary>
        /// A value that is not faded snaps to the recalled value on the first firing.
        /// </summary>
        public virtual void FirePercentage(double percentage)
        {
            if (m_somethingToFire)
            {
                m_somethingToFire = false;
                PlayoutValue(m_currentMemento?.Value ?? GenericFunction.InitValue, FunctionNewValueOrigin.SnapshotRecall);
            }
        }

        protected virtual void AddToCrossfadeCollection(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs)
        {
            crossfadeCollection.Add(filterArgs?.Regularity ?? GenericFunction.GenericAssignerFunction.Regularity, filterArgs?.Regular ?? GenericFunction.GenericAssignerFunction.Regular,
                m_autoSection, this, TransitionStyle.Snap);
        }

        protected ValueEventArgs GetUngroupedValueToUse() => GenericFunction.CurrentUngroupedValue;

        protected void PlayoutValue(ValueEventArgs value, FunctionNewValueOrigin valueOrigin)
        {
            GenericFunction.SetUngroupedValue(value, true, valueOrigin);
        }

        protected void DebugMe(string message)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "{0}: {1}", GenericFunction.GenericAssignerFunction.Id, message);
        }

        /// <summary>
        /// The upgrader is given the mementos named name (of that regularity, where given) when a
        /// snapshot is upgraded.
        /// </summary>
        public static void RegisterUpgrader(ISnapshotStorageGenericStorageUpgrader upgrader, string name, AssignerRegularity? regularity = null)
        {
            lock (s_upgraders)
                s_upgraders.Add((name, regularity, upgrader));
        }

        /// <summary>
        /// Runs each registered upgrader over the snapshot's mementos it is registered for.
        /// </summary>
        public static void UpgradeSnapshot(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata)
        {
            var mementos = (snapshot as IEnumerable<ISnapshotMemento>)?.OfType<SnapshotGenericStorageMemento>().ToArray() ?? new SnapshotGenericStorageMemento[0];
            (string Name, AssignerRegularity? Regularity, ISnapshotStorageGenericStorageUpgrader Upgrader)[] upgraders;
            lock (s_upgraders)
                upgraders = s_upgraders.ToArray();

            foreach (var upgrader in upgraders.Select(entry => entry.Upgrader).Distinct())
            {
                upgrader.UpgradeStarts(snapshot);
                foreach (var memento in mementos.Where(memento => upgraders.Any(entry => entry.Upgrader == upgrader && entry.Name == memento.FunctionId.Name
                             && (entry.Regularity == null || entry.Regularity == memento.FunctionId.Regularity))))
                {
                    upgrader.UpgradeMemento(snapshot, automationVersion, memento);
                }

                upgrader.UpgradeEnds(snapshot, automationVersion, upgradeDowngradeMetadata);
            }
        }

        /// <summary>
        /// A function's value in a snapshot.
        /// </summary>
        public class SnapshotGenericStorageMemento : ISnapshotMemento
        {
            public SnapshotGenericStorageMemento(FunctionId functionId, ValueEventArgs value)
            {
                FunctionId = functionId;
                Value = value;
            }

            public SnapshotGenericStorageMemento(SnapshotStorageGenericStorage storage, ValueEventArgs value)
                : this(storage.GenericFunction.GenericAssignerFunction.Id, value)
            {
            }

            public FunctionId FunctionId { get; }

            public ValueEventArgs Value { get; set; }

            public bool HasSameIdentity(ISnapshotMemento other, bool excludeRegular)
            {
                var otherId = other?.FunctionId;
                return otherId != null && otherId.Name == FunctionId.Name && otherId.Regularity == FunctionId.Regularity && otherId.Index == FunctionId.Index
                       && (excludeRegular || otherId.Regular == FunctionId.Regular);
            }

            public override string ToString() => $"[{FunctionId}] {Value}";
        }
    }
}
