using System;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Currently used to help AssignerEditor not show hidden GFs deriving from otherwise displayable
    /// classes, however could be expanded to be how new GFs can decide whether they should store
    /// to files in a particular way.
    /// 
    /// (Eg. don't backup to show files)
    /// 
    /// This attribute is used to specify the location where a new function should place its
    /// storage, otherwise this information will be passed down to the parent function for it to use.
    /// 
    /// Used on classes, and for the moment it does not respect inheritance (though this might
    /// be a good idea?)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class StorageAttribute : Attribute
    {
        public string Storage { get; }

        public StorageAttribute(string storage)
        {
            Storage = storage;
        }

        public static string Check(Object itemToCheckForAttribution, string defaultStorage)
        {
            // Inherited attributes are included, so a base class's StorageAttribute applies to
            // derived types too.
            var attributes = itemToCheckForAttribution.GetType().GetCustomAttributes(typeof(StorageAttribute), true);
            // Any count other than one, including none, falls back to defaultStorage;
            // AllowMultiple is false, so one is the only attributed case.
            return attributes.Length != 1
                ? defaultStorage
                : ((StorageAttribute)attributes[0]).Storage;
        }
    }
}
