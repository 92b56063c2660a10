namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// A slot fed with dB values: peak hold and overload as for linear values, with 0 dB as full
    /// scale.
    /// </summary>
    internal class LogValueMeterSlot : LinearValueMeterSlot
    {
        protected override bool IsOverload(double slotVal) => slotVal >= TempestMeterConstants.LogOverloadLevel;
    }
}
