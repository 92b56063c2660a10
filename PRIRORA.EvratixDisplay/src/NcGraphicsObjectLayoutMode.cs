namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// The Layout Mode for the individual NucleusX displays
    /// </summary>
    public enum NcGraphicsObjectLayoutMode : int
    {
        /// <summary>
        /// Bitmap layout mode
        /// </summary>
        Bitmap = 0,

        /// <summary>
        /// Hui layout mode
        /// </summary>
        Hui = 1,

        /// <summary>
        /// Mcu layout mode
        /// </summary>
        Mcu = 2,

        /// <summary>
        /// Plugin layout mode
        /// </summary>
        Plugin = 3,

        /// <summary>
        /// Meter plugin layout mode
        /// </summary>
        MeterPlugin = 4,

        /// <summary>
        /// Midi CC Layout
        /// </summary>
        MidiCc = 5,

        /// <summary>
        /// Message mode
        /// </summary>
        Message = 128,

        /// <summary>
        /// Screen saver mode
        /// </summary>
        ScreenSaver = 129
    }
}
