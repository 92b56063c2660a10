namespace PRIRORA.TalbeVik
{
    /// <summary>
    /// The platform facts the application sets at start; the process facts are
    /// PRIRORA.UtilsLib.ProcessUtil's.
    /// </summary>
    public static class ProcessUtil
    {
        public static HardwarePlatform HardwarePlatform { get; private set; }

        public static SoftwarePlatform SoftwarePlatform { get; private set; }

        /// <summary>
        /// Unset unless the platform is macOS and the version has been set.
        /// </summary>
        public static MacOsVersion MacOsVersion { get; private set; }

        public static bool UnhandledExceptionsTerminateProcess
        {
            get => UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess;
            set => UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess = value;
        }

        public static void SetHardwarePlatform(HardwarePlatform hardwarePlatform)
        {
            HardwarePlatform = hardwarePlatform;
        }

        public static void SetSoftwarePlatform(SoftwarePlatform softwarePlatform)
        {
            SoftwarePlatform = softwarePlatform;
        }

        public static void SetMacOsVersion(MacOsVersion macOsVersion)
        {
            MacOsVersion = macOsVersion;
        }
    }
}
