namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Used to indicate that a SegmentedMeter relies on another device (i.e. a Strip) to actually drive the meter.
    /// Meant to be used as a way to identify SegmentedMeters that don't need an IDevice itself to consume data
    /// to drive the meter.
    /// </summary>
    public interface IDrivesSegmentedMeter
    {
        /// <summary>
        /// The number of segments the driving device must fill.
        /// </summary>
        int NumSegments {get; }
    }
}
