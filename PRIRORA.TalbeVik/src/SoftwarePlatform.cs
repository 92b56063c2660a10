namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// The operating system the process runs on, set once at start (ProcessUtil.SetSoftwarePlatform).
    /// </summary>
    public enum SoftwarePlatform
    {
        Unknown = 0,
        Windows,
        MacOs,
        Linux,
    }
}
