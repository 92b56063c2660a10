namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// The hardware the process runs on, set once at start (ProcessUtil.SetHardwarePlatform).
    /// </summary>
    public enum HardwarePlatform
    {
        Unknown = 0,
        MacIntel,
    }
}
