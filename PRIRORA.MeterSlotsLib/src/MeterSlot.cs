namespace PRIRORA.MeterSlotsLib
{
    internal class MeterSlot
    {
        /// <summary>
        /// NaN marks a slot with no reading yet, which keeps it apart from a real zero reading.
        /// </summary>
        private const bool InitOverloadState = false;
        private const double InitPeakHoldValue = double.NaN;

        public const double InitValue = double.NaN;

        public ManuallyUpdatedFields ManuallyUpdatedFields { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this <see cref="MeterSlot" /> is in overload condition.
        /// </summary>
        /// <value><c>true</c> if overload; otherwise, <c>false</c>.</value>
        public bool Overload { get; internal set; }

        public virtual void UpdateSlotVal(double newSlotVal, double peakHoldDuration, double overloadDuration)
        {
            // When the SlotVal flag is set in ManuallyUpdatedFields, updates fed from the meter
            // are ignored and the value set by hand stays.
            if ((ManuallyUpdatedFields & ManuallyUpdatedFields.SlotVal) ==
                ManuallyUpdatedFields.None)
            {
                SlotVal = newSlotVal;
            }
        }

        #region Public Properties

        /// <summary>
        ///     Gets or sets the raw metering slot value.
        /// </summary>
        /// <value>The raw metering value.</value>
        public double SlotVal { get; private set; } = InitValue;

        /// <summary>
        ///     Gets or sets the peak hold value..
        /// </summary>
        /// <value>The peak hold value</value>
        public double PeakHoldVal { get; internal set; } = InitPeakHoldValue;

        #endregion

        #region Private Methods

        protected static long GetStopWatchTicks(double durationInSeconds)
        {
            // A pseudo-infinite duration is capped at int.MaxValue seconds so the tick count stays
            // finite. Multiplying by Stopwatch.Frequency then still fits in a long.
            if (NetworkTypes.Constants.RealValueConstants.IsPseudoInfinity(durationInSeconds))
            {
                durationInSeconds = int.MaxValue;
            }

            return (long) (System.Diagnostics.Stopwatch.Frequency * durationInSeconds);
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Resets the meter slot.
        /// </summary>
        public void ResetSlot()
        {
            // A reset puts the value and peak back to NaN and clears overload, which also clears
            // an overload that was latched.
            SlotVal = InitValue;
            PeakHoldVal = InitPeakHoldValue;
            Overload = InitOverloadState;
        }

        public void ResetPeakHoldValue()
        {
            PeakHoldVal = InitPeakHoldValue;
        }

        #endregion
    }
}
