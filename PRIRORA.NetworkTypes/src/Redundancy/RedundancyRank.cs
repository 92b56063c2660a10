/*
 * Marks a redundancy role as Main, the zero default, or Backup.
 */
using System.Reflection;

namespace PRIRORA.NetworkTypes.Redundancy
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    public enum RedundancyRank
    {
        Main = 0,
        Backup = 1
    }
}
