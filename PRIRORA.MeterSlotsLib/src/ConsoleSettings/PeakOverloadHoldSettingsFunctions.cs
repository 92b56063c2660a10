using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib.ConsoleSettings {
  [System.Reflection.Obfuscation(Exclude = true)]
  internal static class PeakOverloadHoldMeterSettingsControls {
    [System.Reflection.Obfuscation(Feature = "renaming")]
    public static void CreateAssignerControls() {
      // Both controls point at functions on the device location, using the same ids that
      // PeakOverloadHoldSettingsFunctions registers, so the two must stay in step.
      FunctionViewerControl peakHoldSecsControl = new FunctionViewerControl(
        new NetworkFunctionId(
          functionId: PeakOverloadHoldSettingsFunctions.PeakHoldDurationFunctionId,
          functionLocation: AssignerFunctionLocation.Device
        )
      );

      FunctionViewerControl overloadHoldSecsControl = new FunctionViewerControl(
        new NetworkFunctionId(
          functionId: PeakOverloadHoldSettingsFunctions.OverloadHoldDurationFunctionId,
          functionLocation: AssignerFunctionLocation.Device
        )
      );
      // Registration is global: every meter shares these two controls rather than holding its own.
      Singleton<MeterSettings>.Instance.RegisterGlobalPeakHoldAndOverloadDurationControls(
        peakHoldSecsControl,
        overloadHoldSecsControl
      );
    }
  }

  [System.Reflection.Obfuscation(Exclude = true)]
  internal static class PeakOverloadHoldSettingsFunctions {
    /// <summary>
    /// With this false, the high limit is the plain maximum, so no setting reaches the pseudo
    /// infinity (1e12) that counts as infinite hold.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Feature = "renaming")]
    private static bool PeakHoldDurationSupportsInfinite => false;
    [System.Reflection.ObfuscationAttribute(Feature = "renaming")]
    private static bool OverloadHoldDurationSupportsInfinite => false;

    /// <summary>
    /// The id strings name the function across the network, so renaming them breaks the link to the
    /// controls above.
    /// </summary>
    public static readonly FunctionId PeakHoldDurationFunctionId = new FunctionId(
      "MeterPeakHoldDuration",
      AssignerRegularity.Continuous
    );
    public static readonly FunctionId OverloadHoldDurationFunctionId = new FunctionId(
      "MeterOverloadHoldDuration",
      AssignerRegularity.Continuous
    );

    /// <summary>
    /// Peak hold runs from 0 to 10 seconds and starts at 1 second.
    /// </summary>
    const double PeakHoldDurationMin = 0.0;
    const double PeakHoldDurationMax = 10.0;
    const double PeakHoldDurationInit = 1.0;

    /// <summary>
    /// Overload hold runs from 0 to 60 seconds and starts at 5 seconds.
    /// </summary>
    const double OverloadHoldDurationMin = 0.0;
    const double OverloadHoldDurationMax = 60;
    const double OverloadHoldDurationInit = 5.0;

    /// <summary>
    /// Renaming is allowed here while the class stays excluded; the method must run before the
    /// controls refer to these ids.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    public static void CreateAssignerFunctions() {
      // Initially, this function allows a slot's normal level display to switch to peak hold after one second.
      var peakHoldDurationFunction = new MeterSettingRealGenericFunction(
        functionId: PeakHoldDurationFunctionId,
        legends: new[] { "PkH", "Peak Hold Duration" },
        initVal: PeakHoldDurationInit,
        min: PeakHoldDurationMin,
        max: PeakHoldDurationSupportsInfinite ? 1e12 : PeakHoldDurationMax
      );

      // Same pattern as peak hold; if infinite hold were enabled, the high limit would become 1e12,
      // which counts as infinite.
      var overloadHoldDurationFunction = new MeterSettingRealGenericFunction(
        functionId: OverloadHoldDurationFunctionId,
        legends: new[] { "OvH", "Overload Hold Duration" },
        initVal: OverloadHoldDurationInit,
        min: OverloadHoldDurationMin,
        max: OverloadHoldDurationSupportsInfinite ? 1e12 : OverloadHoldDurationMax
      );
    }
  }
}
