using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Runs fader touch calibration, reports when it completes, and reports whether calibration
    /// mode is active.
    /// </summary>
    public interface ICalibratesFaders
    {
        /// <summary>
        /// The defaults are line sensitivity, no release delay and a short initial pause.
        /// </summary>
        void CalibrateFaders(FaderTouchSensitivityMode faderTouchSensitivityMode = FaderTouchSensitivityMode.LineMode, double faderTouchReleaseDelayMs = 0, bool longInitialPause = false);
        void TouchCalibrationComplete();
        void HandleTileDisconnect();
        bool InFaderCalibrationMode { get; }
    }
}
