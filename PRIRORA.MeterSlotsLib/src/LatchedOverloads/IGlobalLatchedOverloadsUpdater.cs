namespace PRIRORA.MeterSlotsLib.LatchedOverloads {
  /// <summary>
  /// Represents an overload state controller that can activate and deactivate (by calling its UpdateOverloadState method).
  /// Typically this interface represents a meter that contains all other meters states, so it can be activated
  /// if any of the other meters goes into an overload state.
  /// </summary>
  public interface IGlobalLatchedOverloadsUpdater {
    /// <summary>
    /// Updates the overload state.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    void UpdateOverloadState(bool isOverloaded);
  }
}
