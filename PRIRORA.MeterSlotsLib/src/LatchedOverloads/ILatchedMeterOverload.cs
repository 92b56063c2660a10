using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib.LatchedOverloads {
  /// <summary>
  /// Represents a latched meter overload, i.e. the representation of meter whose overload
  /// are latched (kept) until the meter's overload status is cleared.
  /// </summary>
  public interface ILatchedMeterOverload {
    /// <summary>
    /// Identifies which meter this latch belongs to; the latch is tied to this one entry.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    MeterEntry Entry { get; }

    /// <summary>
    /// Gets a value indicating whether the overload on this meter has been activated.
    /// @remarks The value is true as soon as the overload state of the channel becomes true.
    /// The value false when the same event is cleared by <see cref="ClearOverload"/>.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    bool IsOverloaded { get; }

    /// <summary>
    /// Clears the overload indicator for the latched meter.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    void ClearOverload();
  }
}
