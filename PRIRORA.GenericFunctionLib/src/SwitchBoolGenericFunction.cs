/*
 * A concrete intercancelling bool function that has no hardware to drive. Constructors chain from
 * a plain bool through a BoolValueEventArgs to a FunctionId; the last hands the intercancel set
 * and initial value to the base class, which joins the set when one is given, then installs three
 * collaborators: a SwitchGenericAssignerFunction, a storage made for the storage class and a
 * grouping made for the grouping class. Subclasses that must react to value changes override
 * UpdateHardware, as the event-raising switch does.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib.GenericStorageLib;

namespace PRIRORA.GenericFunctionLib
{
    public class SwitchBoolGenericFunction : IntercancellingBoolGenericFunction
    {
        /// <summary>
        /// Converts the plain bool with BoolValueEventArgs.GetBoolValueEventArgs; defaults give an
        /// off switch with no storage, no grouping and no intercancel set.
        /// </summary>
        public SwitchBoolGenericFunction(
            string functionName,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            bool initValue = false,
            GenericFunctionStorageClass storageClass = GenericFunctionStorageClass.NoStorage,
            GenericFunctionGroupingClass groupingClass = GenericFunctionGroupingClass.NoGrouping,
            GenericStorageProjectItemType projectItemType = GenericStorageProjectItemType.Misc,
            FileStorageCategory mementoFileStorageCategory = FileStorageCategory.Unspecified,
            AutoSection snapshotStorageAutoSection = AutoSection.Ignore,
            IntercancelSet intercancelSet = null)
            : this(functionName, regularity, regular, index, legends, BoolValueEventArgs.GetBoolValueEventArgs(initValue), storageClass, groupingClass, projectItemType,
                mementoFileStorageCategory, snapshotStorageAutoSection, intercancelSet)
        { }

        /// <summary>
        /// Assembles the FunctionId from name, regularity, regular and index before forwarding
        /// every other setting unchanged.
        /// </summary>
        public SwitchBoolGenericFunction(
            string functionName,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            BoolValueEventArgs initValue,
            GenericFunctionStorageClass storageClass = GenericFunctionStorageClass.NoStorage,
            GenericFunctionGroupingClass groupingClass = GenericFunctionGroupingClass.NoGrouping,
            GenericStorageProjectItemType projectItemType = GenericStorageProjectItemType.Misc,
            FileStorageCategory mementoFileStorageCategory = FileStorageCategory.Unspecified,
            AutoSection snapshotStorageAutoSection = AutoSection.Ignore,
            IntercancelSet intercancelSet = null)
            : this(new FunctionId(functionName, regularity, regular, index), legends, initValue, storageClass, groupingClass, projectItemType,
                mementoFileStorageCategory, snapshotStorageAutoSection, intercancelSet)
        { }

        /// <summary>
        /// A null intercancelSet, the default, means the base Modify never consults a set and
        /// always applies changes; a shared set makes switching this one on turn the others off.
        /// </summary>
        public SwitchBoolGenericFunction(
            FunctionId functionId,
            string[] legends,
            BoolValueEventArgs initValue,
            GenericFunctionStorageClass storageClass = GenericFunctionStorageClass.NoStorage,
            GenericFunctionGroupingClass groupingClass = GenericFunctionGroupingClass.NoGrouping,
            GenericStorageProjectItemType projectItemType = GenericStorageProjectItemType.Misc,
            FileStorageCategory mementoFileStorageCategory = FileStorageCategory.Unspecified,
            AutoSection snapshotStorageAutoSection = AutoSection.Ignore,
            IntercancelSet intercancelSet = null)
            : base(intercancelSet, initValue)
        {
            // Runs after the base constructor, so the function is already in its intercancel set;
            // storage is made from the function id's regularity together with the project item
            // type, memento category and auto section, and grouping from the grouping class alone.
            SetFunctions(
                new SwitchGenericAssignerFunction(functionId, legends, this),
                GenericFunctionResources.MakeGenericStorage(storageClass, this, functionId.Regularity, projectItemType,
                    mementoFileStorageCategory, snapshotStorageAutoSection),
                GenericFunctionResources.MakeGenericGrouping(groupingClass, this));
        }

        /// <summary>
        /// Empty: a plain switch drives nothing when its value changes, and the state lives only in
        /// the function value.
        /// </summary>
        protected override void UpdateHardware()
        {
        }
    }
}
