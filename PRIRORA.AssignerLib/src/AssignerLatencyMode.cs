namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Normal: low latency for a moment after each input. Low: always. Off: never.
    /// </summary>
    public enum AssignerLatencyMode
    {
        Normal,
        Low,
        Off,
    }
}
