using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Storage of a function's value in a file shared by all functions of the same storage kind.
    /// </summary>
    public abstract class FileStorageGenericStorage : StorageGenericStorage
    {
        protected FileStorageGenericStorage(GenericFunction genericFunction)
            : base(genericFunction)
        {
        }

        protected abstract FileStorage GetFileStorage();

        public override void StoreEvent(ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin)
        {
            if (!Loading)
            {
                GetFileStorage().ValueChanged();
            }
        }

        /// <summary>
        /// Sets the function to a value read from the file.
        /// </summary>
        internal void ApplyLoadedValue(ValueEventArgs loadedValue)
        {
            Loading = true;
            try
            {
                GenericFunction.SetUngroupedValue(loadedValue, true);
            }
            finally
            {
                Loading = false;
            }
        }
    }
}
