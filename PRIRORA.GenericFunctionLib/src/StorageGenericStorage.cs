/*
 * Abstract base storage that keeps the generic function it was created for, read-only, for its
 * subclasses to use.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    public abstract class StorageGenericStorage : GenericStorage
    {
        public GenericFunction GenericFunction { get; }

        protected StorageGenericStorage(GenericFunction genericFunction)
        {
            GenericFunction = genericFunction;
        }
    }
}
