using PRIRORA.DisplayUtils;

namespace PRIRORA.MeterSlotsLib {
  /// <summary>
  /// A level display that supports gates.
  /// </summary>
  [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
  public interface IMeteredGateTrafficLightLevel {
    /// <summary>
    /// Settable so the bar layout can be swapped at runtime; Reset is then needed to rebin existing
    /// values under the new layout.
    /// </summary>
    MeterFormatConverter.SingleMeterBarInfo MeterInfo { get; set; }

    // Indicates we don't want to duplicate the meter value on the overview meter
    // because it is off on the meter display
    bool MeterOffViaDsp { get; }

    /// <summary>
    /// The three intensities are used for the closed, transition and open gate states, so each
    /// state can get its own brightness.
    /// </summary>
    double ClosedLedIntensity { get; }
    double TransitionLedIntensity { get; }
    double OpenLedIntensity { get; }

    // Refresh the meter display
    void Refresh();

    // Forces a binning of the meter values even if the values are not changed,
    // this is useful when we are changing the behaviour of the meter
    void Reset();
  }

  /// <summary>
  /// The member order fixes the numeric values, Drawmer = 0 and CSeries = 1, so new styles go at
  /// the end.
  /// </summary>
  [ImmutableOrThreadsafe]
  [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
  public enum GateTrafficLightMeterStyle {
    Drawmer,
    CSeries
  }
}
