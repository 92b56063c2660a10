using PRIRORA.Utils;
// ReSharper disable MemberHidesStaticFromOuterClass

namespace PRIRORA.MeterSlotsLib.ConsoleSettings
{
    /// <summary>
    /// Supports creation of Oracle console board controls for meter settings.
    /// </summary>
    public static class OracleMeterSettingsControls
    {
        /// <summary>
        /// This board currently creates only the peak and overload hold controls.
        /// </summary>
        public static void CreateAssignerControls()
        {
            PeakOverloadHoldMeterSettingsControls.CreateAssignerControls();
        }
    }
}
