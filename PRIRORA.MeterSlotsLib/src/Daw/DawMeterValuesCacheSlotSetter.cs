namespace PRIRORA.MeterSlotsLib.Daw
{
	/// <summary>
	/// Sets the real and peak values of a meter slot contained in a <see cref="MeterValuesCache"/>
	/// from a single class instance.
	/// </summary>
	public class DawMeterValuesCacheSlotSetter :
		MeterValuesCacheSlotSetter<byte, byte, bool>
	{
		public DawMeterValuesCacheSlotSetter(string diagName, MeterValuesCache cache, short meterType)
			: base(diagName, cache, meterType)
		{
		}

		#region MeterValuesCacheSlotSetter implementation

		/// <summary>
		/// The byte values are widened to double unchanged, and peak and overload are always
		/// supplied, so both always count as manually updated.
		/// </summary>
		public override void UpdateMeter(int slot, byte signalValue, byte peakValue, bool overloadState)
		{
			UpdateMeterInCache(slot, signalValue, peakValue, overloadState);
		}

		#endregion
	}
}
