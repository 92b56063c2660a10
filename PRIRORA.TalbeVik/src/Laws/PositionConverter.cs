namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// Straight-line conversions between ranges.
    /// </summary>
    public static class PositionConverter
    {
        /// <summary>
        /// Maps inputValue from the input range onto the output range, extrapolating outside it;
        /// e.g. 5 in 0..10 onto 100..200 gives 150.
        /// </summary>
        public static double LinearScale(double inputValue, double minInputValue, double maxInputValue, double minOutputValue, double maxOutputValue)
        {
            return minOutputValue + (inputValue - minInputValue) / (maxInputValue - minInputValue) * (maxOutputValue - minOutputValue);
        }
    }
}
