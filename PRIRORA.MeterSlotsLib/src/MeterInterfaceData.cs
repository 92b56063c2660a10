using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib {
  /// <summary>
  /// Indicates the format of the signal data in a meter.
  /// </summary>
  public enum SignalFormat {
    /// <summary>
    /// The signal data is in mV or some similarly linear unit.
    /// </summary>
    Linear,

    /// <summary>
    /// The signal data is in dB or some similarly logarithmic unit.
    /// </summary>
    Logarithmic,

    /// <summary>
    /// The signal data is the number of LEDs lit, ranging from 0 to the number of segments on the meter.
    /// </summary>
    NumberOfLitSegments
  }

  /// <summary>
  /// Indicates which fields of a meter slot are updated manually.
  /// </summary>
  [System.Flags]
  public enum ManuallyUpdatedFields {
    /// <summary>
    /// Values are bit flags and can be combined, e.g. SlotVal | Overload = 5; keep each new member
    /// a distinct power of two.
    /// </summary>
    None = 0,
    /// <summary>
    /// Set when the signal value is written directly instead of derived.
    /// </summary>
    SlotVal = 1,
    /// <summary>
    /// Set when the peak hold value is supplied instead of computed from the hold duration.
    /// </summary>
    PeakHoldVal = 2,
    /// <summary>
    /// Set when the overload state is supplied instead of computed.
    /// </summary>
    Overload = 4
  }

  /// <summary>
  /// Determines the visual formatting of a meter. If the meter owner provides this value, the meter implementation should apply these formatting settings.
  /// Hovever, the meter implementation does not have to support all format codes; it can use default formatting if it does not have proper support on hand.
  /// </summary>
  [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
  public enum MeterDisplayType {
    /// <summary>
    /// Displays a small meter (1mm per LED).
    /// </summary>
    SignalSmall = 0,

    /// <summary>
    /// Displays a large meter (up to a few mm per LED; up to 2/3 of each strip surface contains LEDs; used on GlassConsoles).
    /// </summary>
    SignalLarge,

    /// <summary>
    /// Displays a small overview meter (small LEDs and little space between the LEDs; used for larger transient meter groups).
    /// </summary>
    SignalOverview,

    /// <summary>
    /// Displays a small meter with an overload text area.
    /// </summary>
    SignalOverloadable,

    /// <summary>
    /// Displays a small gain reduction meter (large LEDs in a small area and little space between the LEDs;).
    /// </summary>
    CompressorSmall,

    /// <summary>
    /// Displays a large gain reduction meter (up to a few mm per LED; up to 2/3 of each strip surface contains LEDs; used on GlassConsoles).
    /// </summary>
    CompressorLarge,

    /// <summary>
    /// Displays a large dual-direction meter with center-zero scale (as used in the four-band EQ og Duende Legacy).
    /// </summary>
    BiDirectional,

    /// <summary>
    /// Displays a single center-zero level meter.
    /// </summary>
    Spl,

    /// <summary>
    /// Displays a single center-zero level meter tailored for Strobe. Large meter showing high resolution.
    /// </summary>
    SplFs,

    /// <summary>
    /// Displays a single AutoGain meter with low resolution and telescopced.
    /// </summary>
    AutoGain,

    /// <summary>
    /// Displays a telescoped dual signal phase scope. Use in Dante Jackpot.
    /// </summary>
    PhaseScopeSignal,

    /// <summary>
    /// Displays a broadcast signal meter: amber and about 4.5 mm LEDs.
    /// </summary>
    BroadcastSignal,

    /// <summary>
    /// Displays a progress bar for extended sample blits (IP Core only). LEDs get lit in order one after the other.
    /// </summary>
    BlitsProgressBar,

    /// <summary>
    /// Displays a PathAutoMix status meter.
    /// </summary>
    PathAutoMix,

    /// <summary>
    /// Optimized CompressorSmall meter design for Swag, but would work for other products too.
    /// Uses higher resolution on the lower gain reduction range while using the common resolution on the upper gain reduction range.
    /// This design can be achieved without extra code changes in the meter, but as a Dante tech arrangement. Therefore the meter just
    /// displays an unmodified gain reduction value. Arrangement below (Dante sign convention):
    ///
    /// Meter signal -> Path +6dB -> LUT where 25 (0dB) to 9 (-24dB) get mapped to -11 to -20dB and 8 (-24dB) to 0 (-36dB) remain at their positions -> Path (-6dB) -> Meter
    ///
    /// It is used for both the preamp meter and the levelers meter to visualize the DSP control in higher resolution for -24dB to 0dB range.
    /// </summary>
    CompressorSmallRangeWithBroadcastSignalResolution,

    /// <summary>
    /// Loudness meter with 9 LUFS resolution.
    /// </summary>
    LoudnessPlus9,

    /// <summary>
    /// Loudness meter with 18 LUFS resolution.
    /// </summary>
    LoudnessPlus18,

    /// <summary>
    /// True Peak Loudness Meter
    /// </summary>
    TruePeak,

    /// <summary>
    /// VU meter - scale (dB) according to EBU Tech 3205
    /// </summary>
    BbcPpm,

    /// <summary>
    /// Use this meter for bus comps that need to share space with an EQ curve:
    /// - Use the meters (vs cells) in the message
    /// - Use fixed dimensions of 1mm Leds with an 5.5mm maximum total height
    /// - Use 2mm spacing between the meters (smaller spacing results in artifacts)
    /// - A transparent background color or no color at all results in a much cleaner design
    /// </summary>
    BusComp,

    /// <summary>
    /// Members after this point have no fixed numbers, so they depend on declaration order; add new
    /// values at the end and never reorder, or stored or sent codes will point to the wrong display
    /// type.
    /// </summary>
    GenericGainReductionNeedle,

    // Display Types belonging to the (Legendary) PrimarySourceExpander Product
    PrimarySourceExpanderLevel,
    /// <summary>
    /// Duck level and gain reduction are separate display types from the plain level meter of the
    /// same product.
    /// </summary>
    PrimarySourceExpanderDuckLevel,
    /// <summary>
    /// Last member; a new type added after it keeps all existing numeric values unchanged.
    /// </summary>
    PrimarySourceExpanderGainReduction,

    /// <summary>
    /// A level meter showing its level and its peak as markers at the top and bottom of the lit
    /// bar (the tiles' signal meters); it keeps the attack and release deltas as they are set.
    /// </summary>
    TopAndBottomMarkers
  }

  /// <summary>
  /// An interface to objects that store meter slots contents.
  /// </summary>
  [ImmutableOrThreadsafe]
  public interface IStoresMeterValues {
    /// <summary>
    /// The format of the signal data. See the SignalFormat enumeration for more details.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    SignalFormat SignalFormat { get; }

    /// <summary>
    /// The measurement domain [Unit] of the signal, e.g. Analog [dB], Bløp [kg/dm³], or Dante [UF]
    /// Used to check for, and enable, e.g. data conversions.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    MeterDomain Domain { get; }

    /// <summary>
    /// Gets the raw meter value for a meter at the given index. Assumes that the raw meter value is static after setup.
    /// Used by, e.g. the Thorn BusMeters.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    double GetRawMeterValue(MeterEntry meterEntry);

    /// <summary>
    /// Gets the raw and the peak meter value for a meter at the given index.
    /// Used by the (legacy) TrafficLightMeters 
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    double[] GetRawAndPeakMeterValue(MeterEntry meterEntry);

    /// <summary>
    /// Gets the raw and peak meter value from the update adapter's cache.
    /// Used by minimal (mainly legacy) meters that derive their displays from the raw and peak meter values.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    MeterValuesCache.MeterSlotContents? GetRawPeakOverloadValue(MeterEntry meterEntry);

    /// <summary>
    /// Returns the overload state of the channel, the numeric indication is used by the TrafficLightMeters.
    /// Used in the Thorn Black Box.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    bool GetMeterOverload(MeterEntry meterEntry);

    /// <summary>
    /// Determines if the meter's overload hold is set to infinite or some limited time.
    /// Meters that don't support infinite overload hold can implement it by returning false.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    bool GetMeterOverloadInfiniteHold(MeterEntry meterEntry);

    /// <summary>
    /// Returns the overload state of the channel, the boolean indication is used by MeterSlotsDialog.
    /// Used in ASE321 for the PathAutoMix.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    void GetMeterOverloads(MeterEntry meterEntry, out bool overload, out bool overloadInfiniteHold);
  }

  /// <summary>
  /// An interface to objects that can set meter values.
  /// </summary>
  public interface ISetsMeterSlot<in TSignalValue, in TPeakValue, in TOverloadState> {
    /// <summary>
    /// Provides meter updating for slot based meters.
    /// Used in ASE321 for the PathAutoMix.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    void UpdateMeter(int slot, TSignalValue signalValue, TPeakValue peakValue, TOverloadState overloadState);

    /// <summary>
    /// Sets all meters to the minimum, i.e. the empty, value. 
    /// </summary>
    /// <param name="firstSlot">First meter to be updated.</param>
    /// <param name="lastSlot">Last meter to be updated.</param>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    void Reset(int firstSlot = 0, int? lastSlot = null);

    /// <summary>
    /// Gets a string that identifies the implementation of this interface.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    string DiagName { get; }
  }
}
