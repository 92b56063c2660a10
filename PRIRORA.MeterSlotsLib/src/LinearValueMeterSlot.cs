using System.Diagnostics;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// A slot fed with linear values that works out its own peak hold and overload where the feed
    /// doesn't supply them: a higher value takes the peak at once, a lower one only once the peak
    /// has been held for the peak hold duration; an overload stays for the overload duration after
    /// the last value over full scale. Durations are in seconds.
    /// </summary>
    internal class LinearValueMeterSlot : MeterSlot
    {
        private long m_peakHoldStart;
        private long m_overloadStart;

        public override void UpdateSlotVal(double newSlotVal, double peakHoldDuration, double overloadDuration)
        {
            base.UpdateSlotVal(newSlotVal, peakHoldDuration, overloadDuration);
            long now = Stopwatch.GetTimestamp();

            if ((ManuallyUpdatedFields & ManuallyUpdatedFields.PeakHoldVal) == ManuallyUpdatedFields.None &&
                (double.IsNaN(PeakHoldVal) || SlotVal >= PeakHoldVal || now - m_peakHoldStart >= GetStopWatchTicks(peakHoldDuration)))
            {
                PeakHoldVal = SlotVal;
                m_peakHoldStart = now;
            }

            if ((ManuallyUpdatedFields & ManuallyUpdatedFields.Overload) == ManuallyUpdatedFields.None)
            {
                if (IsOverload(SlotVal))
                {
                    Overload = true;
                    m_overloadStart = now;
                }
                else if (Overload && now - m_overloadStart >= GetStopWatchTicks(overloadDuration))
                {
                    Overload = false;
                }
            }
        }

        protected virtual bool IsOverload(double slotVal) => slotVal >= TempestMeterConstants.LinearOverloadLevel;
    }
}
