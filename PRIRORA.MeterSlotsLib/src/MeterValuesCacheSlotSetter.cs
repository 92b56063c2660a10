using System;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.MeterSlotsLib
{
	/// <summary>
	/// Sets the specified slot for the specified meter type in the specific meter values cache.
	/// </summary>
	public abstract class MeterValuesCacheSlotSetter<TSignalValue, TPeakValue, TOverloadState> : ISetsMeterSlot<TSignalValue, TPeakValue, TOverloadState>
	{
		private readonly MeterValuesCache m_valuesCache;
		private readonly short m_meterType;
		public string DiagName { get; }

		/// <summary>
		/// Creates a setter.
		/// </summary>
		protected MeterValuesCacheSlotSetter(string diagName, MeterValuesCache cache, short meterType)
		{
			DiagName = diagName;
			m_valuesCache = cache;
			m_meterType = meterType;
		}

		/// <summary>
		/// Sets the values of the specified slot
		/// </summary>
		public abstract void UpdateMeter(int slot, TSignalValue signalValue, TPeakValue peakValue, TOverloadState overloadState);

		/// <summary>
		/// Sets the specified slot in the internal cache appropriately
		/// </summary>
		protected void UpdateMeterInCache(int slot, double signalValue, double? peakValue, bool? overloadState)
		{
			// Slot range checking and error tracing are done by the cache. An invalid slot is
			// traced and ignored.
			m_valuesCache.UpdateMeter(m_meterType, slot, signalValue, peakValue, overloadState);
		}

        /// <summary>
        /// Resets the specified slots of this meter type in the cache.
        /// </summary>
        public void Reset(Int32 firstSlot = 0, Int32? lastSlot = null)
        {
            m_valuesCache.Reset(m_meterType, firstSlot, lastSlot);
        }
	}
}
