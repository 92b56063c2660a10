namespace PRIRORA.MeterSlotsLib.ConsoleSettings
{
    /// <summary>
    /// Supports "functions" for Oracle console board controls for meter settings.
    /// </summary>
    public static class OracleMeterSettingsFunctions
    {
        /// <summary>
        /// Only the peak and overload hold functions are registered for this board.
        /// </summary>
        public static void CreateAssignerFunctions()
        {
            PeakOverloadHoldSettingsFunctions.CreateAssignerFunctions();
        }
    }
}
