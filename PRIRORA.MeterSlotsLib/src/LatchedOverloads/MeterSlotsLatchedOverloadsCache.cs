using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib.LatchedOverloads
{
    /// <summary>
    /// The latched overloads of every meter values cache that MeterSlots registers: each latch a
    /// cache reports is passed on as an ILatchedMeterOverload that clears that cache's slot.
    /// </summary>
    public class MeterSlotsLatchedOverloadsCache : Singleton<MeterSlotsLatchedOverloadsCache>, ILatchedMeterOverloadsCache
    {
        private MeterSlotsLatchedOverloadsCache()
        {
        }

        public event EventHandler<LatchedMeterOverloadEventArgs> OverloadActivated;

        internal void Watch(MeterValuesCache cache)
        {
            cache.LatchedOverloadActivated += (sender, e) =>
                OverloadActivated?.Invoke(this, new LatchedMeterOverloadEventArgs(new LatchedOverload(cache, e.MeterEntry)));
        }

        /// <summary>
        /// The latches live in the caches' slots, so there is nothing more here to reset.
        /// </summary>
        public void MeterOverloadsCleared()
        {
        }

        private sealed class LatchedOverload : ILatchedMeterOverload
        {
            private readonly MeterValuesCache m_cache;

            public LatchedOverload(MeterValuesCache cache, MeterEntry entry)
            {
                m_cache = cache;
                Entry = entry;
            }

            public MeterEntry Entry { get; }

            public bool IsOverloaded => m_cache.GetMeterOverload(Entry);

            public void ClearOverload() => m_cache.ResetLatchedOverload(Entry.MeterType, Entry.MeterNum);
        }
    }
}
