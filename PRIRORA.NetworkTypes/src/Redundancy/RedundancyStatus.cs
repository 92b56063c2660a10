/*
 * Reports whether a redundancy member is Active, the zero default, or Dormant.
 */
using System.Reflection;

namespace PRIRORA.NetworkTypes.Redundancy
{
    [Obfuscation(Exclude = true)]
    public enum RedundancyStatus
    {
        Active = 0,
        Dormant = 1
    }
}
