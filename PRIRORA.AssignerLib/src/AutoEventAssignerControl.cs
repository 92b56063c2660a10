using System.Threading;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// An EventAssignerControl that can make up its own unique id, for controls that are only
    /// ever assigned by reference.
    /// </summary>
    public class AutoEventAssignerControl : EventAssignerControl
    {
        private static int s_autoIndex;

        public AutoEventAssignerControl()
            : this(nameof(AutoEventAssignerControl))
        {
        }

        public AutoEventAssignerControl(string name)
            : this(name, AssignerRegularity.Special)
        {
        }

        public AutoEventAssignerControl(string name, AssignerRegularity regularity)
            : base(name, regularity, 0, Interlocked.Increment(ref s_autoIndex))
        {
        }

        /// <summary>
        /// Several controls may be made with the same name, regularity, regular and index (such as
        /// "Automatic" Special 0 0): a number is added to the name to keep each id unique.
        /// </summary>
        public AutoEventAssignerControl(string name, AssignerRegularity regularity, int regular, int index)
            : base(name + "#" + Interlocked.Increment(ref s_autoIndex), regularity, regular, index)
        {
        }
    }
}
