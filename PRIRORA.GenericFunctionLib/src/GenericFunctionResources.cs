/*
 * Builds the storage and grouping objects that a generic function uses, choosing the concrete
 * class from a requested enum value. MakeGenericStorage first passes the request through
 * MapRequestedStorageClassForSystem, which turns the project-level classes into showfile or
 * memento storage according to the system options. It then switches on the mapped class.
 * MakeGenericGrouping switches on the requested class directly. Both factories log an error and
 * fall back to a NoGenericStorage or NoGenericGrouping when their switch produced nothing, so a
 * caller never receives null from them.
 */
using System.Diagnostics;
using Options;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    public static class GenericFunctionResources
    {
        /// <summary>
        /// Shared trace source that both factories and the mapping helper use to report classes
        /// they could not build or map.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(GenericFunctionResources));

        /// <summary>
        /// Not every case reads every argument. projectItemType is used only by the showfile cases,
        /// regularity and mementoFileStorageCategory only by the memento cases, and
        /// snapshotStorageAutoSection only by the snapshot cases.
        /// </summary>
        public static GenericStorage MakeGenericStorage(GenericFunctionStorageClass storageClass, GenericFunction parentGenericFunction,
                                                        AssignerRegularity regularity,
                                                        GenericStorageProjectItemType projectItemType = GenericStorageProjectItemType.Misc,
                                                        FileStorageCategory mementoFileStorageCategory = FileStorageCategory.Unknown,
                                                        AutoSection snapshotStorageAutoSection = AutoSection.Unknown)
        {
            GenericStorage storage = null;

            // Example: with HasShowfileStorage true, ProjectLevelStorage maps to ShowfileStorage.
            // With only HasMementoStorage true it maps to MementoFileStorage, and with neither
            // option it maps to NoStorage.
            var mappedStorageClass = MapRequestedStorageClassForSystem(storageClass);

            switch (mappedStorageClass)
            {
                case GenericFunctionStorageClass.ShowfileStorage:
                    storage = new ShowfileStorageGenericStorage(parentGenericFunction, projectItemType);
                    break;
                case GenericFunctionStorageClass.ClearOnlyShowfileStorage:
                    storage = new ClearOnlyShowfileStorageGenericStorage(parentGenericFunction, projectItemType);
                    break;
                case GenericFunctionStorageClass.ConsoleStorage:
                    storage = new ConsoleStorageGenericStorage(parentGenericFunction);
                    break;
                case GenericFunctionStorageClass.NoStorage:
                    storage = new NoGenericStorage(parentGenericFunction);
                    break;
                case GenericFunctionStorageClass.SnapshotStorage:
                    storage = new SnapshotStorageGenericStorage(parentGenericFunction, snapshotStorageAutoSection);
                    break;
                case GenericFunctionStorageClass.OffsetRealSnapshotStorage:
                {
                    // Offset snapshot storage needs a RealGenericFunction parent. Any other parent
                    // type leaves storage null, which falls through to the NoGenericStorage
                    // fallback below.
                    var realGenericFunction = parentGenericFunction as RealGenericFunction;
                    if (realGenericFunction != null)
                    {
                        storage = new OffsetRealSnapshotStorageGenericStorage(realGenericFunction, snapshotStorageAutoSection);
                    }
                }
                break;
                case GenericFunctionStorageClass.FactorRealSnapshotStorage:
                    // The as-cast yields null when the parent is not a RealGenericFunction, and
                    // that null is handed on to the constructor.
                    storage = new FactorRealSnapshotStorageGenericStorage(parentGenericFunction as RealGenericFunction, snapshotStorageAutoSection);
                    break;
                case GenericFunctionStorageClass.MementoFileStorage:
                    storage = new MementoFileStorageGenericStorage(parentGenericFunction, regularity, mementoFileStorageCategory);
                    break;
                case GenericFunctionStorageClass.ClearOnlyMementoFileStorage:
                    storage = new ClearOnlyMementoFileStorageGenericStorage(parentGenericFunction, regularity, mementoFileStorageCategory);
                    break;
                // ProjectLevelStorage and ClearOnlyProjectLevelStorage never reach this switch
                // because the mapping replaces them. Any other unlisted value leaves storage null.
                default:
                    break;
            }

            // The error message carries both the requested and the mapped class, because the two
            // differ when a project-level request was translated.
            if (storage == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"MakeGenericStorage cannot create storage of type {storageClass} (mapped to {mappedStorageClass} for {parentGenericFunction}");
                storage = new NoGenericStorage(parentGenericFunction);
            }

            return storage;
        }

        /// <summary>
        /// The relative groupings need a parent of a matching type: Bool for BoolRelativeGrouping,
        /// Real for offset and factor. A mismatched parent or an unlisted class ends in the
        /// NoGenericGrouping fallback.
        /// </summary>
        public static GenericGrouping MakeGenericGrouping(GenericFunctionGroupingClass groupingClass, GenericFunction parentGenericFunction)
        {
            GenericGrouping grouping = null;


            switch (groupingClass)
            {
                case GenericFunctionGroupingClass.BoolRelativeGrouping:
                {
                    var boolGenericFunction = parentGenericFunction as BoolGenericFunction;
                    if (boolGenericFunction != null)
                    {
                        grouping = new BoolRelativeMasterSlaveGenericGrouping(boolGenericFunction);
                    }
                }
                break;
                case GenericFunctionGroupingClass.OffsetRelativeGrouping:
                {
                    var realGenericFunction = parentGenericFunction as RealGenericFunction;
                    if (realGenericFunction != null)
                    {
                        // The offset and factor groupings are built with null as their second
                        // argument.
                        grouping = new OffsetRelativeMasterSlaveGenericGrouping(realGenericFunction, null);
                    }
                }
                break;
                case GenericFunctionGroupingClass.FactorRelativeGrouping:
                {
                    var realGenericFunction = parentGenericFunction as RealGenericFunction;
                    if (realGenericFunction != null)
                    {
                        grouping = new FactorRelativeMasterSlaveGenericGrouping(realGenericFunction, null);
                    }
                }
                break;
                case GenericFunctionGroupingClass.LinkToGrouping:
                    grouping = new LinkToMasterSlaveGenericGrouping(parentGenericFunction);
                    break;
                case GenericFunctionGroupingClass.NoGrouping:
                    grouping = new NoGenericGrouping(parentGenericFunction);
                    break;
                case GenericFunctionGroupingClass.NoGroupingMasterSlave:
                    grouping = new NoGroupingMasterSlaveGenericGrouping(parentGenericFunction);
                    break;
                default:
                    break;
            }

            // This fallback keeps the result non-null, just as in MakeGenericStorage.
            if (grouping == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "MakeGenericGrouping Cannot create grouping of type {0} for {1}", groupingClass, parentGenericFunction);
                grouping = new NoGenericGrouping(parentGenericFunction);
            }

            return grouping;
        }

        /// <summary>
        /// Calculates storage class to use for the 'current system' from what was requested.
        /// </summary>
        private static GenericFunctionStorageClass MapRequestedStorageClassForSystem(GenericFunctionStorageClass requestedStorageClass)
        {
            // Note it's better to write the logic as it is here rather than just chaning return values in the body of the if statement,
            // as it makes the conditions more obvious, should they need changing.

            GenericFunctionStorageClass? mappedStorageClass = null;

            // For a project-level request, showfile storage takes precedence when both options are
            // set. If neither option is set, mappedStorageClass stays null.
            if (requestedStorageClass == GenericFunctionStorageClass.ProjectLevelStorage)
            {
                if (Options.Options.HasShowfileStorage)
                {
                    mappedStorageClass = GenericFunctionStorageClass.ShowfileStorage;
                }
                else if (Options.Options.HasMementoStorage)
                {
                    mappedStorageClass = GenericFunctionStorageClass.MementoFileStorage;
                }
            }
            else if (requestedStorageClass == GenericFunctionStorageClass.ClearOnlyProjectLevelStorage)
            {
                if (Options.Options.HasShowfileStorage)
                {
                    mappedStorageClass = GenericFunctionStorageClass.ClearOnlyShowfileStorage;
                }
                else if (Options.Options.HasMementoStorage)
                {
                    mappedStorageClass = GenericFunctionStorageClass.ClearOnlyMementoFileStorage;
                }
            }
            else
            {
                // Every non-project-level class, including NoStorage, passes through unchanged.
                mappedStorageClass = requestedStorageClass;
            }

            // A null here can only come from a project-level request on a system with neither
            // showfile nor memento storage.
            if (!mappedStorageClass.HasValue)
            {
                s_trace.TraceEvent(TraceEventType.Error, string.Format("Failed to map storage class {0} onto a specific project system's storage.", requestedStorageClass));
                return GenericFunctionStorageClass.NoStorage;
            }

            return mappedStorageClass.Value;
        }
    }
}
