using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// How a function's value relates to other functions: from an ungrouped value it works out the
    /// display value (ProcessGrouping, which ends in GenericFunction.Modify), and back.
    /// </summary>
    public abstract class GenericGrouping
    {
        protected GenericGrouping(GenericFunction genericFunction)
        {
            GenericFunction = genericFunction;
        }

        public GenericFunction GenericFunction { get; }

        /// <summary>
        /// The ungrouped value that gives the desired display value; null where a lockout stops
        /// the change.
        /// </summary>
        public abstract ValueEventArgs FindUngroupedVal(ValueEventArgs desiredDisplayVal, bool respectLockout = true);

        public abstract void ProcessGrouping(ValueEventArgs ungroupedVal);

        public abstract ValueEventArgs ApplyUndisplayedVcaGrouping(ValueEventArgs displayVal);

        internal virtual bool CheckSafeToDestroy() => true;

        internal virtual void ConfigureSettingsToMatch(GenericGrouping sourceGenericGrouping)
        {
        }
    }
}
