/*
 * Keeps, for one data kind, the showfile storages registered in three separate lists, one for each
 * way of registering, plus the latest unsaved ungrouped value of each function. Every method only
 * adds or replaces under the same lock. Registering a storage twice therefore lists it twice,
 * while a function's unsaved value is overwritten on each call.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// One kind of showfile (project) data: the showfile storages of its functions, by kind of
    /// registration, and the values changed since the showfile was last saved.
    /// </summary>
    public class GenericStorageProjectItem
    {
        /// <summary>
        /// One lock guards all four collections, so registrations and unsaved-value updates from
        /// different threads do not interleave.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly List<ShowfileStorageGenericStorage> m_storages = new List<ShowfileStorageGenericStorage>();
        private readonly List<ShowfileStorageGenericStorage> m_clearOnlyStorages = new List<ShowfileStorageGenericStorage>();
        private readonly List<ShowfileStorageGenericStorage> m_legacyLoadOnlyStorages = new List<ShowfileStorageGenericStorage>();
        /// <summary>
        /// Keyed by function, so a function changed several times keeps only the value from its
        /// last change.
        /// </summary>
        private readonly Dictionary<GenericFunction, ValueEventArgs> m_unsavedData = new Dictionary<GenericFunction, ValueEventArgs>();

        public GenericStorageProjectItem(GenericStorageProjectItemType itemType)
        {
            ItemType = itemType;
        }

        public GenericStorageProjectItemType ItemType { get; }

        public void RegisterShowfileStorageGenericStorage(ShowfileStorageGenericStorage storage)
        {
            lock (m_lock)
                m_storages.Add(storage);
        }

        public void RegisterClearOnlyShowfileStorageGenericStorage(ShowfileStorageGenericStorage storage)
        {
            lock (m_lock)
                m_clearOnlyStorages.Add(storage);
        }

        public void RegisterLegacyLoadOnlyShowfileStorageGenericStorage(ShowfileStorageGenericStorage storage)
        {
            lock (m_lock)
                m_legacyLoadOnlyStorages.Add(storage);
        }

        public void SetUnsavedData(GenericFunction genericFunction, ValueEventArgs ungroupedValue)
        {
            // Indexer assignment adds a new function or replaces its earlier value, so a repeated
            // function raises no error.
            lock (m_lock)
                m_unsavedData[genericFunction] = ungroupedValue;
        }
    }
}
