/*
 * A static registry that maps each MeterDomain to a single meter value store. The store is either
 * a MeterValuesCache built here from a MeteringProfile or an external IStoresMeterValues supplied
 * by the caller. Every read routes a MeterEntry to its store by DomainId and delegates the call.
 * The dictionary indexer throws KeyNotFoundException for an unregistered domain, so a domain must
 * be registered before it is read. GetRawPeakOverloadValue is the exception: it returns null
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
namespace PRIRORA.MeterSlotsLib
{
    public static class MeterSlots
    {
        /// <summary>
        /// Register for metering.
        /// </summary>
        /// <param name="meteringProfile">Configuration parameters for the value cache.</param>
        public static MeterValuesCache RegisterMetering(MeteringProfile meteringProfile)
        {
            // Both registration methods share one dictionary, so a domain can hold either a cache
            // or an external store, never both; a repeat throws ArgumentException.
            if (s_meterValueCacheByDomain.ContainsKey(meteringProfile.DomainId))
            {
                throw new ArgumentException("Specified metering clashes with a registration that has already occurred.");
            }
            var meterValueCache = new MeterValuesCache(meteringProfile);
            s_meterValueCacheByDomain[meteringProfile.DomainId] = meterValueCache;
            // Only caches created here are handed to the latched-overloads watcher; external
            // stores registered below are not watched.
            LatchedOverloads.MeterSlotsLatchedOverloadsCache.Instance.Watch(meterValueCache);
            return meterValueCache;
        }

        /// <summary>
        /// Register an external meter value store against specific MeterDomains
        /// </summary>
        /// <param name="meterDomain"></param>
        /// <param name="meterValueStore"></param>
        public static void RegisterExternalMeterValueStore(MeterDomain meterDomain,
                                                           IStoresMeterValues meterValueStore)
        {
            if (s_meterValueCacheByDomain.ContainsKey(meterDomain))
            {
                throw new ArgumentException("Specified metering clashes with a registration that has already occurred.");
            }
            s_meterValueCacheByDomain[meterDomain] = meterValueStore;
        }

        private static readonly Dictionary<MeterDomain, IStoresMeterValues> s_meterValueCacheByDomain = new Dictionary<MeterDomain, IStoresMeterValues>();

        public static SignalFormat GetSignalFormat(MeterEntry meterEntry) {
            return s_meterValueCacheByDomain[meterEntry.DomainId].SignalFormat;
        }

        public static double GetRawMeterValue(MeterEntry meterEntry)
        {
            return s_meterValueCacheByDomain[meterEntry.DomainId].GetRawMeterValue(meterEntry);
        }

        public static double[] GetRawAndPeakMeterValue(MeterEntry meterEntry)
        {
            return s_meterValueCacheByDomain[meterEntry.DomainId].GetRawAndPeakMeterValue(meterEntry);
        }

        public static MeterValuesCache.MeterSlotContents? GetRawPeakOverloadValue(MeterEntry meterEntry)
        {
            try
            {
                // The catch takes any exception, including one thrown inside the store, not only a
                // missing domain; it logs to the console and returns null.
                return s_meterValueCacheByDomain[meterEntry.DomainId].GetRawPeakOverloadValue(meterEntry);
            }
            catch
            {
                Console.WriteLine("MeterSlots.GetRawPeakOverloadValue could not find key {0}", meterEntry.DomainId);
                return null;
            }
        }

        public static bool GetMeterOverload(MeterEntry meterEntry)
        {
            return s_meterValueCacheByDomain[meterEntry.DomainId].GetMeterOverload(meterEntry);
        }

        public static bool GetMeterOverloadInfiniteHold(MeterEntry meterEntry)
        {
            return s_meterValueCacheByDomain[meterEntry.DomainId].GetMeterOverloadInfiniteHold(meterEntry);
        }

        public static void GetMeterOverloads(MeterEntry meterEntry, out bool overload, out bool overloadInfiniteHold)
        {
            s_meterValueCacheByDomain[meterEntry.DomainId].GetMeterOverloads(meterEntry, out overload, out overloadInfiniteHold);
        }

        public static double GetRawDspMeterValueByIndex(int index, int meterType)
        {
            // This always reads the Dsp domain, and the int meterType is cast to short, so values
            // outside the short range wrap.
            return s_meterValueCacheByDomain[MeterDomain.Dsp].GetRawMeterValue(new MeterEntry((short)meterType, index, 0));
        }
    }
}
