using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// The grouping object for a function which is not grouped with any others.
    /// </summary>
    public class NoGenericGrouping : GenericGrouping
    {
        public NoGenericGrouping(GenericFunction genericFunction) : base(genericFunction)
        {
        }

        /// <summary>
        /// With no grouping the display value and the ungrouped value are the same.
        /// </summary>
        public override ValueEventArgs FindUngroupedVal(ValueEventArgs desiredDisplayVal, bool respectLockout = true)
        {
            //since we do not perform any grouping all our ungrouped values are equal to our display values
            return desiredDisplayVal;
        }

        public override void ProcessGrouping(ValueEventArgs ungroupedVal)
        {
            //we do not perform any grouping so if we are to process the grouping then set the display value to the ungrouped value
            GenericFunction.Modify(ungroupedVal);
        }

        public override ValueEventArgs ApplyUndisplayedVcaGrouping(ValueEventArgs displayVal)
        {
            //no grouping so just return the display value
            return displayVal;
        }
    }
}
