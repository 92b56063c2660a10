/*
 * Enumerations that classify generic functions: the purpose a grouping is built for, where a new
 * value came from, how a function is grouped and stored, and which project item it belongs to.
 */
namespace PRIRORA.GenericFunctionLib
{
    public enum GenericGroupingPurpose
    {
        Normal,
        FormatLocked
    }

    /// <summary>
    /// Unknown is the origin passed by the setters in this library, such as intercancelling and
    /// locked-value updates.
    /// </summary>
    public enum FunctionNewValueOrigin
    {
        Unknown,
        SnapshotRecall,
        DynamicAutomationPlayback
    }

    /// <summary>
    /// NoGrouping is the default for the switch constructors; the read-only state function chooses
    /// NoGroupingMasterSlave only when master/slave support is requested.
    /// </summary>
    public enum GenericFunctionGroupingClass
    {
        BoolRelativeGrouping,
        OffsetRelativeGrouping,
        FactorRelativeGrouping,
        LinkToGrouping,
        NoGrouping,
        NoGroupingMasterSlave
    }

    /// <summary>
    /// NoStorage is the default for the switch constructors and the only class the read-only state
    /// function uses.
    /// </summary>
    public enum GenericFunctionStorageClass
    {
        ShowfileStorage,
        ClearOnlyShowfileStorage,
        ConsoleStorage,
        NoStorage,
        SnapshotStorage,
        OffsetRealSnapshotStorage,
        FactorRealSnapshotStorage,
        MementoFileStorage,
        ClearOnlyMementoFileStorage,
        ProjectLevelStorage,
        ClearOnlyProjectLevelStorage
    }

    public enum GenericStorageProjectItemType
    {
        Misc,
        MuteGroup,
        Fader,
        Meter,
        Solo,
        PathProcessing,
        LegacyBeforeLoad,
        LegacyLoadOnly,
        PanningSetup,
        Monitoring,
        ProductionAutomation,
        AfvControl,
        DawControl,
        DynamicAutomation,
        Format
    }
}
