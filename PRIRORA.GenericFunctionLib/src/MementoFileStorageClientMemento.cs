using System.Collections.Generic;
using PRIRORA.SettingsFileStorage.Client;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A memento file storage's values as its file keeps them: each function's signature with its
    /// value as XML, and the memento version they were saved at.
    /// </summary>
    public class MementoFileStorageClientMemento : ClientMemento
    {
        public int Version { get; set; }

        public List<Entry> Values { get; set; } = new List<Entry>();

        public class Entry
        {
            public string Signature { get; set; }

            public string Value { get; set; }
        }
    }
}
