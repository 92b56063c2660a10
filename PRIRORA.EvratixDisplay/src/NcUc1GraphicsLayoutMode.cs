namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// The UC1 layout mode values
    /// </summary>
    public enum NcUc1GraphicsLayoutMode : int
    {
        /// <summary>
        /// Intro mode
        /// </summary>
        Intro = 0,

        /// <summary>
        /// Main mode
        /// </summary>
        Main = 1,

        /// <summary>
        /// Full menu
        /// </summary>
        FullMenu = 2,

        /// <summary>
        /// Preset mode
        /// </summary>
        PresetMode = 3,

        /// <summary>
        /// Routing mode
        /// </summary>
        Routing = 4,

        /// <summary>
        /// Transport mode
        /// </summary>
        TransportMode = 5,

        /// <summary>
        /// Extended functions mode
        /// </summary>
        ExtendedFunctionsMode = 6,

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
