/*
 * Abstract generic function whose value is an IntHashSetValueEventArgs. CurrentIntHashSetValue
 * casts the base CurrentValue to that type.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    public abstract class IntHashSetGenericFunction : GenericFunction
    {
        protected IntHashSetGenericFunction(IntHashSetValueEventArgs initValue) : base(initValue, false)
        {
        }

        public IntHashSetValueEventArgs CurrentIntHashSetValue => (IntHashSetValueEventArgs)CurrentValue;
    }
}
