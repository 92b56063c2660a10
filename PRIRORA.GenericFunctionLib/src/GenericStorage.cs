using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Base for persistence policies; subclasses decide where ungrouped values go.
    /// </summary>
    public abstract class GenericStorage
    {
        protected GenericStorage()
        {
        }

        /// <summary>
        /// Stores the supplied <paramref name="ungroupedVal"/> for this function.
        /// </summary>
        /// <param name="ungroupedVal">The ungrouped value to store.</param>
        /// <param name="valueOrigin">Where the value which triggered this storage change originated.</param>
        public abstract void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin);

        /// <summary>
        /// Whether we are currently in the process of loading values.
        /// </summary>
        public bool Loading { get; protected set; }
    }
}
