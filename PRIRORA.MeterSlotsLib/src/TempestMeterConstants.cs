namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Fixed figures of the surface's meters.
    /// </summary>
    public static class TempestMeterConstants
    {
        /// <summary>
        /// The overview meter's own rise and fall in dB per second, whatever the global attack and
        /// release settings: 20 dB in 10 ms up, 20 dB in 500 ms down.
        /// </summary>
        public const double OverviewAttackDelta = 20000.0 / 10;
        public const double OverviewReleaseDelta = -20000.0 / 500;

        /// <summary>
        /// A linear value at full scale or above is an overload.
        /// </summary>
        public const double LinearOverloadLevel = 1.0;

        /// <summary>
        /// A logarithmic value at 0 dB (full scale) or above is an overload.
        /// </summary>
        public const double LogOverloadLevel = 0.0;
    }
}
