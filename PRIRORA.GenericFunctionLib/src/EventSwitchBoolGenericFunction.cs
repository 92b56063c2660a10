/*
 * Turns a switch bool function's value updates into a .NET event: when UpdateHardware runs,
 * subscribers to ValueChanged receive the sender and the current bool value, and no hardware is
 * driven. Three constructors chain from a plain bool with name, regularity, regular and index,
 * through a BoolValueEventArgs, to a FunctionId, and the last passes every setting unchanged to
 * SwitchBoolGenericFunction. Apart from the event, storage, grouping and intercancelling behave
 * exactly as in that base class.
 */
using System;
using PRIRORA.NetworkTypes;
namespace PRIRORA.GenericFunctionLib
{
public class EventSwitchBoolGenericFunction : SwitchBoolGenericFunction
{
    /// <summary>
    /// The bool is wrapped by BoolValueEventArgs.GetBoolValueEventArgs, so leaving initValue at
    /// false starts the switch off.
    /// </summary>
    public EventSwitchBoolGenericFunction(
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
    /// Builds the FunctionId from the four identity parts so that only the FunctionId constructor
    /// forwards to the base class.
    /// </summary>
    public EventSwitchBoolGenericFunction(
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
    public EventSwitchBoolGenericFunction(
        FunctionId functionId,
        string[] legends,
        BoolValueEventArgs initValue,
        GenericFunctionStorageClass storageClass = GenericFunctionStorageClass.NoStorage,
        GenericFunctionGroupingClass groupingClass = GenericFunctionGroupingClass.NoGrouping,
        GenericStorageProjectItemType projectItemType = GenericStorageProjectItemType.Misc,
        FileStorageCategory mementoFileStorageCategory = FileStorageCategory.Unspecified,
        AutoSection snapshotStorageAutoSection = AutoSection.Ignore,
        IntercancelSet intercancelSet = null)
        : base(functionId, legends, initValue, storageClass, groupingClass, projectItemType,
            mementoFileStorageCategory, snapshotStorageAutoSection, intercancelSet)
    { }

    /// <summary>
    /// Replaces the empty override in SwitchBoolGenericFunction, so value changes become visible to
    /// subscribers.
    /// </summary>
    protected override void UpdateHardware()
    {
        // With no subscribers the null-conditional call does nothing; otherwise handlers run
        // synchronously on the calling thread, in subscription order.
        ValueChanged?.Invoke(this, CurrentBoolValue);
    }

    public event EventHandler<BoolValueEventArgs> ValueChanged;
}
}
