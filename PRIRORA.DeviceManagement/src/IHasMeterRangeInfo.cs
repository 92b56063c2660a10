namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Original need to provide meter range info came when assigner needed to know the range of the MasterMeter when going to 40 segments,
    /// as the display tile doesn't support down-range indication.
    /// </summary>
    public interface IHasMeterRangeInfo
    {
        /// <summary>
        /// Gives the dB range a meter covers, plus the level it starts at.
        /// </summary>
        double MinMeterdB { get; }
        double MaxMeterdB { get; }
        double InitialMeterdB { get; }
    }
}
