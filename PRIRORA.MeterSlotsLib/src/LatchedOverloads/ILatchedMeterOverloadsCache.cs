using System;

namespace PRIRORA.MeterSlotsLib.LatchedOverloads {
  /// <summary>
  /// Represents a callback interface to notify when meter overloads are cleared.
  /// </summary>
  public interface ILatchedMeterOverloadsCache {
    /// <summary>
    /// Fired when the overload state for a meter becomes true.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    event EventHandler<LatchedMeterOverloadEventArgs> OverloadActivated;

    /// <summary>
    /// Called after meter overloads are cleared, so implementers can reset any state that depends
    /// on them.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    void MeterOverloadsCleared();
  }
}
