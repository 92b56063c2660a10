/*
 * Maps each data kind to a single project item, which is created when that kind is first
 * registered. Lookups of a kind never registered return null.
 */
using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// The showfile data kinds registered at start; showfile storage of a kind not registered
    /// cannot be made.
    /// </summary>
    public class GenericStorageProjectItemDictionary
    {
        private readonly Dictionary<GenericStorageProjectItemType, GenericStorageProjectItem> m_items = new Dictionary<GenericStorageProjectItemType, GenericStorageProjectItem>();

        /// <summary>
        /// A single process-wide instance that all callers share.
        /// </summary>
        public static GenericStorageProjectItemDictionary TheItemDictionary { get; } = new GenericStorageProjectItemDictionary();

        public GenericStorageProjectItem RegisterProjectItemType(GenericStorageProjectItemType itemType)
        {
            lock (m_items)
            {
                // A kind registered again returns its existing item, so every caller for a kind
                // works on the same storage lists.
                if (!m_items.TryGetValue(itemType, out var item))
                {
                    m_items.Add(itemType, item = new GenericStorageProjectItem(itemType));
                }

                return item;
            }
        }

        public GenericStorageProjectItem GetProjectItemType(GenericStorageProjectItemType itemType)
        {
            lock (m_items)
                return m_items.TryGetValue(itemType, out var item) ? item : null;
        }
    }
}
