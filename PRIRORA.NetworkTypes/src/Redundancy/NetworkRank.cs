/*
 * Ranks a network as Primary, the zero default, or Secondary.
 */
using System.Reflection;

namespace PRIRORA.NetworkTypes.Redundancy
{
    [Obfuscation(Exclude = true)]
  public enum NetworkRank
  {
    Primary = 0,
    Secondary = 1,
  }
}
