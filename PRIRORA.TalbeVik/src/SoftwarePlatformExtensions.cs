/*
 * Classifies a SoftwarePlatform by plain equality; IsUnixVariant combines the macOS and Linux
 * tests.
 */
namespace PRIRORA.TalbeVik
{
    public static class SoftwarePlatformExtensions
    {
        public static bool IsWindowsVariant(this SoftwarePlatform softwarePlatform)
        {
            return softwarePlatform == SoftwarePlatform.Windows;
        }

        public static bool IsMacOS(this SoftwarePlatform softwarePlatform)
        {
            return softwarePlatform == SoftwarePlatform.MacOs;
        }

        public static bool IsLinux(this SoftwarePlatform softwarePlatform)
        {
            return softwarePlatform == SoftwarePlatform.Linux;
        }

        /// <summary>
        /// macOS and Linux.
        /// </summary>
        public static bool IsUnixVariant(this SoftwarePlatform softwarePlatform)
        {
            // Unknown and Windows both give false here, so Unknown counts as neither a Windows nor
            // a Unix variant.
            return softwarePlatform.IsMacOS() || softwarePlatform.IsLinux();
        }
    }
}
